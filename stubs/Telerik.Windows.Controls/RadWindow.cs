// Stand-in for the commercial Telerik UI for WPF: RadWindow is a plain WPF Window with a Header
// for its title, and Alert shows the dialog parameters in a WPF message box.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadWindow : Window
    {
        public string Header
        {
            get { return Title; }
            set { Title = value; }
        }

        public static void Alert(DialogParameters dialogParameters)
        {
            MessageBox.Show(System.Convert.ToString(dialogParameters.Content), System.Convert.ToString(dialogParameters.Header));
        }
    }

    public class DialogParameters
    {
        public object Content { get; set; }
        public object Header { get; set; }
        public DataTemplate IconTemplate { get; set; }
    }
}
