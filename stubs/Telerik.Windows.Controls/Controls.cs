// Stand-in for the commercial Telerik UI for WPF: each control is the WPF control it stands for.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }

    public class RadPathButton : Button { }

    public class RadComboBox : ComboBox { }

    public class RadListBox : ListBox { }

    public class RadBadge : ContentControl { }
}
