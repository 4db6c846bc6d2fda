/*
 * Declares an empty view-model class with only a parameterless constructor and no state.
 */
using Telerik.Windows.Controls;
using Microsoft.Win32;

using System.Data.SqlClient;
using System.Windows;

namespace DlaNexo_WPF.ViewModels
{
    class LicencjaDlaViewModel
    {
        public LicencjaDlaViewModel()
        { }
    }
}
