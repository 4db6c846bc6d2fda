/*
 * This file provides a modal licence window that reads a program's stored licence from the
 * database, lets the user fetch a key from a licence web service, then saves the key and re-reads
 * it to work out the licence status. PobierzDaneLicencjiV5 fills the public properties and calls
 * ShowDialog. While the dialog is open, radBtnPobierz_Click overwrites those same properties with
 * the service's results. After the dialog closes, the method saves to the database only if
 * Licencja is non-empty. A final database read sets AktywnaLicencja, LicencjaDoKiedy and CzyDemo,
 * which callers read once the method returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using Telerik.Windows.Controls;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Interaction logic for LicencjaDla.xaml
    /// </summary>
    public partial class LicencjaDla : RadWindow
    {
        /// <summary>
        /// These properties are inputs for the dialog before it is shown and outputs after
        /// PobierzDaneLicencjiV5 returns.
        /// </summary>
        public string Program { get; set; }
        public string Wersja { get; set; }
        /// <summary>
        /// This becomes true only when the second database read in PobierzDaneLicencjiV5 succeeds.
        /// </summary>
        public bool CzyPobranaLicencja { get; set; } = false;
        public string Licencja { get; set; }
        public string NrLicencji { get; set; }
        public string NIP { get; set; }
        public string Klient { get; set; }
        public int IleStanowisk { get; set; }
        public DateTime DataWaznosci { get; set; }
        /// <summary>
        /// It starts as true and changes only when the service returns a value or a valid stored
        /// licence is re-read.
        /// </summary>
        public bool CzyDemo { get; set; } = true;
        public string DaneDystrybutora { get; set; }
        public bool AktywnaLicencja { get; set; } = false;
        /// <summary>
        /// This stays at MinValue until PobierzDaneLicencjiV5 has run.
        /// </summary>
        public DateTime LicencjaDoKiedy { get; set; } = DateTime.MinValue;
        public string GuidProgramu { get; set; }
        /// <summary>
        /// This must be set before the window is shown, because it picks which web service call
        /// radBtnPobierz_Click makes.
        /// </summary>
        public bool CzySaObszary { get; set; }

        private string StatusLicencji;
        private string sLicencja;

        public LicencjaDla()
        {
            InitializeComponent();
        }

        public void PobierzDaneLicencjiV5(string sConStr, string nazwaProgramu, string wersja, string klient, string guid)
        {
            Program = nazwaProgramu;
            Wersja = wersja;
            Klient = klient;
            // The NIP is read through the connection string and prefills the text box, where the
            // user can still change it before fetching.
            NIP = Pomocne.Nexo.DajNIP(sConStr);
            GuidProgramu = guid;

            Licencja lic = new Licencja(NIP, nazwaProgramu, Wersja);
            // The result of this first read is not checked. It is used only to get the existing
            // licence number so the dialog can prefill it.
            lic.WczytajDaneLicencjiDB(sConStr, true);
            NrLicencji = lic.DajNrLicencji;

            // This blocks until the window closes. Meanwhile a successful fetch sets Licencja,
            // DataWaznosci, IleStanowisk and the other fields used below.
            this.ShowDialog();

            // If the user cancels or the fetch fails, Licencja stays null or empty, so nothing is
            // written and only the re-read below runs.
            if (this.Licencja != null && this.Licencja.Length > 0)
                lic.ZapiszLicencjeDB(sConStr, nazwaProgramu, Wersja, CzyDemo, Licencja, DataWaznosci, IleStanowisk, NrLicencji, DaneDystrybutora, 5);

            // The status comes from this second database read, not from the service response. When
            // the read fails, the dates still come from whatever lic holds.
            if (lic.WczytajDaneLicencjiDB(sConStr, true))
            {
                CzyPobranaLicencja = true;

                // A licence that expires today still counts as active here. For example, if
                // DataWaznosci equals DateTime.Today, AktywnaLicencja is set to true.
                if (lic.DataWaznosci >= DateTime.Today)
                {
                    StatusLicencji = lic.CzyDemo ? "Licencja Demo ważna do: " + lic.DataWaznosci.ToShortDateString() : "Licencja ważna do: " + lic.DataWaznosci.ToShortDateString();
                    this.CzyDemo = lic.CzyDemo;
                    AktywnaLicencja = true;
                    LicencjaDoKiedy = lic.DataWaznosci;
                    this.sLicencja = lic._Licencja;
                }
                else
                {
                    StatusLicencji = "Licencja wygasła! Ważna do dnia: " + lic.DataWaznosci.ToString();
                    AktywnaLicencja = false;
                    LicencjaDoKiedy = lic.DataWaznosci;
                    this.sLicencja = lic._Licencja;
                }
            }
            else
            {
                CzyPobranaLicencja = false;
                StatusLicencji = "Licencja wygasła! Ważna do dnia: " + lic.DataWaznosci.ToString();
                AktywnaLicencja = false;
                LicencjaDoKiedy = lic.DataWaznosci;
                this.sLicencja = lic._Licencja;
            }
        }

        /// <summary>
        /// This closes the window without setting DialogResult or Licencja.
        /// </summary>
        private void radBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.radWind.Close();
        }

        private void radBtnPobierz_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lic = "";
                NIP = radNIP.Text;
                Klient = radNazwaKlienta.Text;
                string nrLic = radNrLicencji.Text;
                DlaNexo_WPF.GenLicWS_v4.LicGen_v4 lws = new GenLicWS_v4.LicGen_v4();
                bool czyDemo;
                string licencja;
                DateTime dtWazna;
                string dystrybutor;
                int stanowiska;

                // The service call is chosen in order: CzySaObszary first, then a non-empty
                // GuidProgramu, otherwise the plain call. nrLic is passed by ref, so the service
                // can return a different number, which is stored in NrLicencji.
                if (CzySaObszary)
                    lic = lws.DajLicencjeDlaObszar(ref nrLic, NIP, Klient, Program, Wersja, GuidProgramu, out czyDemo, out licencja, out dtWazna, out dystrybutor, out stanowiska);
                else if (!string.IsNullOrEmpty(GuidProgramu))
                    lic = lws.DajLicencjeDla4(ref nrLic, NIP, Klient, Program, Wersja, GuidProgramu, out czyDemo, out licencja, out dtWazna, out dystrybutor, out stanowiska);
                else
                    lic = lws.DajLicencjeDla(ref nrLic, NIP, Klient, Program, Wersja, out czyDemo, out licencja, out dtWazna, out dystrybutor, out stanowiska);

                // An empty return means the fetch failed. An alert is shown and the window stays
                // open so the user can try again.
                if (lic.Length == 0)
                {
                    if (lic.Length == 0)
                    {
                        DialogParameters dw = new DialogParameters();
                        dw.Content = "Nie udało się pobrać licencji";
                        dw.IconTemplate = this.Resources["InfoIcon"] as DataTemplate;
                        RadWindow.Alert(dw);
                    }
                }
                else
                {
                    CzyDemo = czyDemo;
                    Licencja = licencja;
                    DataWaznosci = dtWazna;
                    DaneDystrybutora = dystrybutor;
                    IleStanowisk = stanowiska;
                    // Licencja ends up holding the call's return value, not the out parameter
                    // licencja, and that value is what PobierzDaneLicencjiV5 later saves.
                    Licencja = lic;
                    NrLicencji = nrLic;

                    // The success message appears only for a date strictly after today. Otherwise
                    // a message shows the expiry date, but the values are still kept and the
                    // dialog still closes.
                    if (dtWazna > DateTime.Today)
                    {
                        Licencja = lic;
                        IleStanowisk = stanowiska;

                        DialogParameters dw = new DialogParameters();
                        dw.Content = String.Format("Klucz licencji o numerze \n{0} \n\nZostał pobrany poprawnie. \n\nLicencja ważna do {1}.\nIlość stanowisk {2}\n{3}", nrLic, dtWazna.ToShortDateString(), stanowiska, czyDemo ? "Licencja Demo." : "Licencja Bez Ograniczeń");
                        dw.Header = "Komunikat";
                        RadWindow.Alert(dw);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = String.Format("Klucz licencji o numerze {0} \n ważny do {1}!", NrLicencji, dtWazna.ToShortDateString()),
                            Header = "Komunikat"
                        });
                    }
                    // This closes the window and returns control to ShowDialog in
                    // PobierzDaneLicencjiV5.
                    DialogResult = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service or the conversions lands here. An alert is shown
                // and the window stays open.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Błąd połączenia \n" + ex.Message,
                    Header = "Komunikat"
                });
            }
        }

        /// <summary>
        /// The text boxes are filled from the properties, so the properties must be set before
        /// ShowDialog.
        /// </summary>
        private void RadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.radNrLicencji.Text = this.NrLicencji;
            this.radNazwaKlienta.Text = this.Klient;
            this.radNIP.Text = this.NIP;
            this.radWind.Header = string.Format("Licencja dla: {0} {1}", this.Program, this.Wersja);
        }
    }
}
