/*
 * Holds the server, credentials, database and user chosen in a connection form, and reports
 * changes to WPF bindings through PropertyChanged. Commands built in the constructor fill the
 * server list from the network enumerator and the database list from the chosen server, and they
 * test connections. Each test stores a tick or cross status and a message that ShowSpeechBubbles
 * later shows. Every query builds its connection string afresh through Polaczenie, so edits to
 * Serwer, the credentials or Podmiot apply on the next command. The second constructor restores
 * the fields from a stored string and needs the user combo box to select the user.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using PomocneRad;

namespace DlaNexo_WPF.ViewModels
{
    /// <summary>
    /// Parametry połączenia z serwerem SQL i podmiotem Nexo oraz wybór użytkownika programu
    /// </summary>
    public class ParametryPolaczeniaNexoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only through OnPropertyChanged. UzytkownikSQL and HasloSQL raise nothing, and the
        /// two lists notify through their own collection events.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private string serwer = "";
        private string podmiot = "";
        private bool autentykacjaSQL;
        private bool automatycznyLogin;
        private Pomocne.MyUserComboBoxList uzytkownik;
        /// <summary>
        /// These three messages are not bound. Only ShowSpeechBubbles reads them, and each is
        /// replaced by the latest result of its kind.
        /// </summary>
        private string komunikatSerwera = "";
        private string komunikatPodmiotu = "";
        private string komunikat = "";

        public ParametryPolaczeniaNexoViewModel()
        {
            // Each command runs one private method with no argument, and CanExecute is always
            // true.
            OdswiezSerwery = new Polecenie(WczytajSerwery);
            OdswiezPodmioty = new Polecenie(WczytajPodmioty);
            TestujSerwer = new Polecenie(TestSerwera);
            TestujUzytkownika = new Polecenie(TestUzytkownika);
        }

        /// <summary>
        /// Odtwarza parametry z zaszyfrowanego połączenia (get_Connection) i wybiera użytkownika o podanym loginie
        /// </summary>
        public ParametryPolaczeniaNexoViewModel(string sConnString, string sUserLogin, ref RadComboBox radUzytkownicy) : this()
        {
            // The stored value goes through Deszyfrujv2 and must then parse as a connection
            // string, or the builder throws and the view model is not created.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(Pomocne.Szyfrowanie.Deszyfrujv2(sConnString));
            Serwer = builder.DataSource;
            // No integrated security means SQL login. Setting the property also raises
            // PolaSQLAktywne, so the login fields enable themselves.
            AutentykacjaSQL = !builder.IntegratedSecurity;
            UzytkownikSQL = builder.UserID;
            HasloSQL = builder.Password;
            Podmiot = builder.InitialCatalog;
            // Adds the stored database to the list so it can be shown before the list is ever
            // refreshed.
            if (Podmiot.Length > 0)
                Podmioty.Add(Podmiot);

            // Must come after the fields above, because LoadUsers connects with them. If no item's
            // Login equals sUserLogin, Uzytkownik stays null; if several match, the last one wins.
            LoadUsers(ref radUzytkownicy);
            // The cast holds because LoadUsers has just set ItemsSource to a list of
            // MyUserComboBoxList.
            foreach (Pomocne.MyUserComboBoxList user in radUzytkownicy.Items)
                if (user.Login == sUserLogin)
                    Uzytkownik = user;
        }

        public ObservableCollection<string> Serwery { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> Podmioty { get; } = new ObservableCollection<string>();
        public string UzytkownikSQL { get; set; } = "";
        public string HasloSQL { get; set; } = "";
        public string StatusSerwera { get; private set; } = "";
        public string StatusPodmiotu { get; private set; } = "";
        public ICommand OdswiezSerwery { get; }
        public ICommand OdswiezPodmioty { get; }
        public ICommand TestujSerwer { get; }
        public ICommand TestujUzytkownika { get; }

        public string Serwer
        {
            get { return serwer; }
            set { serwer = value ?? ""; OnPropertyChanged("Serwer"); }
        }

        public string Podmiot
        {
            get { return podmiot; }
            set { podmiot = value ?? ""; OnPropertyChanged("Podmiot"); }
        }

        public Pomocne.MyUserComboBoxList Uzytkownik
        {
            get { return uzytkownik; }
            set { uzytkownik = value; OnPropertyChanged("Uzytkownik"); }
        }

        public bool AutentykacjaSQL
        {
            get { return autentykacjaSQL; }
            // Only the derived PolaSQLAktywne is announced, not AutentykacjaSQL itself.
            set { autentykacjaSQL = value; AutentykacjaUstawCzyAktywna(); }
        }

        public bool AutomatycznyLogin
        {
            get { return automatycznyLogin; }
            set { automatycznyLogin = value; AutomatycznyLoginUstawCzyAktywny(); }
        }

        /// <summary>
        /// Read-only mirror of autentykacjaSQL for IsEnabled bindings. It is refreshed by the
        /// setter of AutentykacjaSQL.
        /// </summary>
        public bool PolaSQLAktywne
        {
            get { return autentykacjaSQL; }
        }

        public bool PolaUzytkownikaAktywne
        {
            get { return automatycznyLogin; }
        }

        /// <summary>
        /// Zaszyfrowane (Szyfrujv2) połączenie z wybranym podmiotem
        /// </summary>
        public string get_Connection
        {
            // Built on each read from the current fields. With an empty Podmiot the string has no
            // InitialCatalog.
            get { return Pomocne.Szyfrowanie.Szyfrujv2(Polaczenie(Podmiot)); }
        }

        public string get_User
        {
            get { return Uzytkownik == null ? "" : Uzytkownik.Login; }
        }

        public void AutentykacjaUstawCzyAktywna()
        {
            OnPropertyChanged("PolaSQLAktywne");
        }

        public void AutomatycznyLoginUstawCzyAktywny()
        {
            OnPropertyChanged("PolaUzytkownikaAktywne");
        }

        /// <summary>
        /// Loads users of the selected database into the combo box, showing Name. NULL columns
        /// become 0 or an empty string through SqlDataHelper. If the query fails, StatusPodmiotu
        /// becomes a cross with the error text, and the box still gets the list, possibly empty.
        /// </summary>
        public void LoadUsers(ref RadComboBox radUzytkownicy)
        {
            List<Pomocne.MyUserComboBoxList> lista = new List<Pomocne.MyUserComboBoxList>();
            try
            {
                DataTable tabela = Pomocne.Pomocne.Result("SELECT Osoba_Id, Login, Nazwa FROM ModelDanychContainer.Uzytkownicy", null, Polaczenie(Podmiot));
                using (DataTableReader reader = tabela.CreateDataReader())
                {
                    while (reader.Read())
                        lista.Add(new Pomocne.MyUserComboBoxList { ID = SqlDataHelper.GetInt(reader, "Osoba_Id"), Login = SqlDataHelper.GetString(reader, "Login"), Name = SqlDataHelper.GetString(reader, "Nazwa") });
                }
            }
            catch (Exception ex)
            {
                UstawWynikPodmiotu(false, ex.Message);
            }
            radUzytkownicy.DisplayMemberPath = "Name";
            radUzytkownicy.ItemsSource = lista;
        }

        public void PobierzDLL(object parametr)
        {
            string sDeploymentName = Pomocne.Nexo.DajDeploymentName(Podmiot, Polaczenie(Podmiot));
            KopiowanieBinariow.Kopiuj(sDeploymentName);
            // The message goes to the general slot, which ShowSpeechBubbles shows for any kind
            // other than "serwer" and "podmiot".
            komunikat = sDeploymentName.Length > 0 ? "Skopiowano biblioteki wdrożenia " + sDeploymentName : "Brak wdrożenia dla podmiotu " + Podmiot;
        }

        /// <summary>
        /// Pokazuje w dymku nad sender komunikat testu serwera ("serwer"), podmiotu ("podmiot") lub ostatni inny ("")
        /// </summary>
        public void ShowSpeechBubbles(object sender, string sRodzaj)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            // Replaces any earlier tooltip of the element. StaysOpen false lets it close once the
            // user clicks elsewhere.
            ToolTip dymek = new ToolTip { Content = sRodzaj == "serwer" ? komunikatSerwera : sRodzaj == "podmiot" ? komunikatPodmiotu : komunikat, PlacementTarget = element, StaysOpen = false };
            element.ToolTip = dymek;
            dymek.IsOpen = true;
        }

        /// <summary>
        /// Example: Serwer "SRV\SQL", sBaza "" and Windows authentication give "Data
        /// Source=SRV\SQL;Integrated Security=True". An empty sBaza leaves the login's default
        /// database, and null SQL credentials become empty strings.
        /// </summary>
        private string Polaczenie(string sBaza)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = Serwer };
            if (sBaza.Length > 0)
                builder.InitialCatalog = sBaza;
            if (AutentykacjaSQL)
            {
                builder.UserID = UzytkownikSQL ?? "";
                builder.Password = HasloSQL ?? "";
            }
            else
                builder.IntegratedSecurity = true;
            return builder.ConnectionString;
        }

        private void WczytajSerwery()
        {
            Serwery.Clear();
            try
            {
                // Lists instances answering on the local network. A default instance has an empty
                // InstanceName, because Convert.ToString turns DBNull into "". For example, "SRV"
                // with "SQLEXPRESS" gives "SRV\SQLEXPRESS", while a default instance gives just
                // "SRV".
                foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                {
                    string sInstancja = Convert.ToString(row["InstanceName"]);
                    Serwery.Add(sInstancja.Length > 0 ? row["ServerName"] + "\\" + sInstancja : Convert.ToString(row["ServerName"]));
                }
            }
            catch (Exception ex)
            {
                // A failure here changes no status mark and is visible only through the general
                // message.
                komunikat = ex.Message;
            }
        }

        private void WczytajPodmioty()
        {
            Podmioty.Clear();
            try
            {
                // database_id above 4 leaves out the system databases master, tempdb, model and
                // msdb. The connection names no database, so Podmiot is not needed, and a failure
                // is shown as a server problem.
                foreach (DataRow row in Pomocne.Pomocne.Result("SELECT name FROM sys.databases WHERE database_id > 4 ORDER BY name", null, Polaczenie("")).Rows)
                    Podmioty.Add(Convert.ToString(row["name"]));
            }
            catch (Exception ex)
            {
                UstawWynikSerwera(false, ex.Message);
            }
        }

        private void TestSerwera()
        {
            try
            {
                // Opening and closing a connection is the whole test. The success message is set
                // only if Open did not throw.
                using (SqlConnection conn = new SqlConnection(Polaczenie("")))
                    conn.Open();
                UstawWynikSerwera(true, "Połączenie z serwerem poprawne");
            }
            catch (Exception ex)
            {
                UstawWynikSerwera(false, ex.Message);
            }
        }

        private void TestUzytkownika()
        {
            try
            {
                // Opening a connection to Podmiot first means a wrong database or login is
                // reported through the catch. Only then is the user checked: a null user or empty
                // login fails without a query, and otherwise the login found for the user's ID
                // must equal the chosen login exactly, case included.
                string sPolaczenie = Polaczenie(Podmiot);
                using (SqlConnection conn = new SqlConnection(sPolaczenie))
                    conn.Open();
                bool bJest = Uzytkownik != null && Uzytkownik.Login.Length > 0 && Pomocne.Nexo.DajLoginDla(Uzytkownik.ID, sPolaczenie) == Uzytkownik.Login;
                UstawWynikPodmiotu(bJest, bJest ? "Użytkownik podmiotu poprawny" : "Wybrany użytkownik nie należy do podmiotu");
            }
            catch (Exception ex)
            {
                UstawWynikPodmiotu(false, ex.Message);
            }
        }

        private void UstawWynikSerwera(bool bPoprawny, string sKomunikat)
        {
            komunikatSerwera = sKomunikat;
            // StatusSerwera is an auto-property, so the change must be announced by hand.
            StatusSerwera = bPoprawny ? "✔" : "✘";
            OnPropertyChanged("StatusSerwera");
        }

        private void UstawWynikPodmiotu(bool bPoprawny, string sKomunikat)
        {
            komunikatPodmiotu = sKomunikat;
            StatusPodmiotu = bPoprawny ? "✔" : "✘";
            OnPropertyChanged("StatusPodmiotu");
        }

        private void OnPropertyChanged(string sNazwa)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sNazwa));
        }

        private class Polecenie : ICommand
        {
            private readonly Action akcja;

            public Polecenie(Action akcja)
            {
                this.akcja = akcja;
            }

            /// <summary>
            /// Empty accessors, because CanExecute never changes. Execute ignores its parameter.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                akcja();
            }
        }
    }
}
