/*
 * This file provides a connection-settings window that passes its work to
 * ParametryPolaczeniaNexoViewModel, which is set as the DataContext. Button, checkbox and
 * badge-hover events are forwarded to that view model. Both constructors first register the window
 * with a form saver that reads and writes a Settings string and saves the settings on each write.
 * Saving runs five embedded SQL scripts against the view model's connection string before closing
 * with DialogResult true. Callers then read Get_User and Get_Connection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.IO.Packaging;
using Telerik.Windows.Controls;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Interaction logic for ParametryPolaczeniaNexo.xaml
    /// </summary>
    public partial class ParametryPolaczeniaNexo : RadWindow
    {
        /// <summary>
        /// This is assigned in both constructors, and every handler relies on it.
        /// </summary>
        private ViewModels.ParametryPolaczeniaNexoViewModel po = null;

        public ParametryPolaczeniaNexo()
        {
            Wspolne.FormSavers.FormSaverParametryPolaczeniaNexo.RegisterForm(this, () => Properties.Settings.Default.Window_ParametryPolaczeniaNexoSettings, s => { Properties.Settings.Default.Window_ParametryPolaczeniaNexoSettings = s; Properties.Settings.Default.Save(); });

            InitializeComponent();
            po = new ViewModels.ParametryPolaczeniaNexoViewModel();
            this.DataContext = po;
        }

        public ParametryPolaczeniaNexo(string sConnString, string sUserLogin)
        {
            Wspolne.FormSavers.FormSaverParametryPolaczeniaNexo.RegisterForm(this, () => Properties.Settings.Default.Window_ParametryPolaczeniaNexoSettings, s => { Properties.Settings.Default.Window_ParametryPolaczeniaNexoSettings = s; Properties.Settings.Default.Save(); });

            InitializeComponent();
            // radUzytkownicy is passed by ref so the view model can fill the users control. For
            // this reason, InitializeComponent must run first, because it creates that control.
            po = new ViewModels.ParametryPolaczeniaNexoViewModel(sConnString, sUserLogin, ref radUzytkownicy);
            this.DataContext = po;
        }

        private void radBTNrefreshUsers_Click(object sender, RoutedEventArgs e)
        {
            // The users list is reloaded into the same control from the view model.
            po.LoadUsers(ref radUzytkownicy);
        }

        private void radSerwerSQL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void radPodmioty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void PodmiotBadge_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            po.ShowSpeechBubbles(sender, "podmiot");
        }

        private void ServerBadge_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            po.ShowSpeechBubbles(sender, "serwer");
        }

        private void radAutomatycznyLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            po.AutomatycznyLoginUstawCzyAktywny();
        }

        private void radAutentykacja_Checked(object sender, RoutedEventArgs e)
        {
            po.AutentykacjaUstawCzyAktywna();
        }

        private void radAutentykacja_Unchecked(object sender, RoutedEventArgs e)
        {
            po.AutentykacjaUstawCzyAktywna();
        }

        private void radBTNzapisz_Click(object sender, RoutedEventArgs e)
        {
            Instalator i = new Instalator();
            // The scripts run in the order listed. Each one reads the connection string from the
            // view model again through Get_Connection.
            i.InstallSQLScript(Properties.Resources.___i_sys_Logi_, this.Get_Connection);
            i.InstallSQLScript(Properties.Resources.___i_sys_Licencje_, this.Get_Connection);
            i.InstallSQLScript(Properties.Resources.___i_sys_Parametry_, this.Get_Connection);
            i.InstallSQLScript(Properties.Resources.___i_sys_Licencja_Daj_, this.Get_Connection);
            i.InstallSQLScript(Properties.Resources.___i_sys_Licencja_Zmien_, this.Get_Connection);


            this.DialogResult = true;
            this.Close();
        }

        private void radBTNanuluj_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling closes the window with DialogResult false, and no scripts are run.
            this.DialogResult = false;
            this.Close();
        }

        public string Get_User
        {
            // This returns the user value held by the view model.
            get { return po.get_User; }
        }

        public string Get_Connection
        {
            get { return po.get_Connection; }
        }

        private void radLBPobierzDLL_Click(object sender, RoutedEventArgs e)
        {
            // PobierzDLL is called with null, and ShowSpeechBubbles is then called with an empty
            // key.
            po.PobierzDLL(null);
            po.ShowSpeechBubbles(sender, "");
        }
    }
}
