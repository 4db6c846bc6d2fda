/*
 * This file provides a dialog for assigning active users to a licence with a limited number of
 * seats. It uses two lists, available and chosen, that the user moves entries between with
 * buttons, and a label shows how many seats remain. On Loaded, the previously chosen ID string is
 * split and only integer pieces are kept. It then queries pd_Uzytkownik twice, once for users
 * outside that set and once for users inside it. Add actions stop at the seat limit. Saving
 * rebuilds the ID string, which callers read through WybraneID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.SqlClient;
using Telerik.Windows.Controls;
using System.Data;

namespace DlaNexo_WPF.Views
{
    /// <summary>
    /// Interaction logic for UzytkownicyLicencji.xaml
    /// </summary>
    public partial class UzytkownicyLicencji : RadWindow
    {
        /// <summary>
        /// These lists are bound as ItemsSource. Because a List raises no change notifications,
        /// each change is followed by rebinding and Items.Refresh.
        /// </summary>
        public List<Pomocne.MyComboBoxList> lDostepni = new List<Pomocne.MyComboBoxList>();
        public List<Pomocne.MyComboBoxList> lWybrani = new List<Pomocne.MyComboBoxList>();
        /// <summary>
        /// If the user never saves, this returns the string passed to the constructor unchanged.
        /// </summary>
        public string WybraneID { get { return sWybrane; } }
        private string sWybrane = "";
        /// <summary>
        /// This is the seat limit used by the add buttons and the remaining-seats label.
        /// </summary>
        private int iIleLicencji = 0;
        private string sSQLConn;

        /// <summary>
        /// sWybrane is a list of IDs each followed by "|", e.g. "3|7|"; Loaded turns it into "3,7".
        /// </summary>
        public UzytkownicyLicencji(string sSQLCon, string sWybrane, int iIleLic, string sModul)
        {
            InitializeComponent();
            sSQLConn = sSQLCon;
            this.sWybrane = sWybrane;
            iIleLicencji = iIleLic;
            UzytkownicyLicencji1.Header = string.Format("{0} {1}", UzytkownicyLicencji1.Header, sModul);
        }

        //===================================================================
        public static List<Pomocne.MyComboBoxList> ResultList(string query, SqlParameter[] parameters, string connectionString, bool bCzySP = false)
        {
            List<Pomocne.MyComboBoxList> results = new List<Pomocne.MyComboBoxList>();
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (SqlCommand command = connection.CreateCommand())
                    {
                        command.CommandTimeout = 0;
                        command.CommandText = query;
                        command.CommandType = bCzySP ? CommandType.StoredProcedure : CommandType.Text;
                        if (parameters != null)
                        {
                            command.Parameters.AddRange(parameters);
                        }

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL in either column throws here, which ends the read through
                                // the catch block.
                                int id = reader.GetInt32(0);
                                string name = reader.GetString(1);
                                results.Add(new Pomocne.MyComboBoxList {ID=id,Name=name });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally { }
            return results;
        }

        //========================
        private void IleZostalo()
        {
            // The count comes from the chosen control's items. For example, with 5 seats and 2
            // users chosen, the label shows "Pozostało: 3". Preloaded IDs are not capped, so 7
            // preloaded IDs against 5 seats gives -2.
            radLblOpis.Content = string.Format("Pozostało: {0}",(iIleLicencji - radLCWybrani.Items.Count).ToString());
        }

        private void radBtnZapisz_Click(object sender, RoutedEventArgs e)
        {
            // The string is rebuilt in the pipe-terminated format. Chosen IDs 3 and 7 give "3|7|",
            // and an empty list gives "".
            sWybrane = "";
            for (int i = 0; i < lWybrani.Count; i++)
                sWybrane = string.Format("{0}{1}|",sWybrane,lWybrani[i].ID.ToString());

            this.UzytkownicyLicencji1.DialogResult = true;
            this.UzytkownicyLicencji1.Close();
        }

        private void radBtnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (radLCDostepni.SelectedIndex < 0)
                return;

            // Once the limit is reached, further clicks do nothing and show no message.
            if (lWybrani.Count < iIleLicencji)
            {
                Pomocne.MyComboBoxList wybrany = (Pomocne.MyComboBoxList)radLCDostepni.SelectedItem;
                lWybrani.Add(new Pomocne.MyComboBoxList {ID=wybrany.ID,Name=wybrany.Name });
                radLCWybrani.ItemsSource = lWybrani;
                // The selected item is removed by reference, which works because it came from the
                // list bound to the control.
                lDostepni.Remove(wybrany);
                radLCDostepni.ItemsSource = lDostepni;
                radLCDostepni.Items.Refresh();
                radLCWybrani.Items.Refresh();
                IleZostalo();
            }
        }


        private void radBtnDel_Click(object sender, RoutedEventArgs e)
        {
            if (radLCWybrani.SelectedIndex < 0)
                return;

            Pomocne.MyComboBoxList usunwybrany = (Pomocne.MyComboBoxList)radLCWybrani.SelectedItem;
            lDostepni.Add(new Pomocne.MyComboBoxList { ID = usunwybrany.ID, Name = usunwybrany.Name });
            radLCDostepni.ItemsSource = lDostepni;
            lWybrani.Remove(usunwybrany);
            radLCWybrani.ItemsSource = lWybrani;
            radLCWybrani.Items.Refresh();
            radLCDostepni.Items.Refresh();
            IleZostalo();
        }


        private void radBtnAddAll_Click(object sender, RoutedEventArgs e)
        {
            // After each removal, i-- keeps the index on the item that has shifted into position
            // i. For example, with 4 available users and 2 seats, the first two are moved and the
            // last two stay, because the loop goes on without acting once the limit is reached.
            for (int i = 0; i < lDostepni.Count; i++)
                if (lWybrani.Count < iIleLicencji)
                {
                    lWybrani.Add(new Pomocne.MyComboBoxList { ID = lDostepni[i].ID, Name = lDostepni[i].Name });
                    lDostepni.Remove(lDostepni[i]);
                    i--;
                }

            radLCDostepni.ItemsSource = lDostepni;
            radLCDostepni.Items.Refresh();
            radLCWybrani.ItemsSource = lWybrani;
            radLCWybrani.Items.Refresh();
            IleZostalo();
        }

        private void radBtnDelAll_Click(object sender, RoutedEventArgs e)
        {
            // Copies of every chosen user go back to the available list, and the chosen list is
            // then emptied. This step does not check the limit.
            for (int i = 0; i < lWybrani.Count; i++)
                lDostepni.Add(new Pomocne.MyComboBoxList { ID = lWybrani[i].ID, Name = lWybrani[i].Name });
            
            lWybrani.Clear();
            radLCDostepni.ItemsSource = lDostepni;
            radLCDostepni.Items.Refresh();
            radLCWybrani.ItemsSource = lWybrani;
            radLCWybrani.Items.Refresh();
            IleZostalo();
        }

        private void UzytkownicyLicencji1_Loaded(object sender, RoutedEventArgs e)
        {
            // The trailing pipe is dropped and the rest become commas, so "3|7|" becomes "3,7".
            string s = sWybrane.Length > 0 ? sWybrane.Substring(0, sWybrane.Length - 1) : "";
            s = s.Replace('|', ',');

            List<string> idList = new List<string>();
            // Pieces that fail int.TryParse are dropped, so only integers reach the SQL text. For
            // example, "3,x,7" becomes "3,7".
            foreach (string id in s.Split(','))
            {
                int iId;
                if (int.TryParse(id.Trim(), out iId))
                    idList.Add(iId.ToString());
            }
            s = string.Join(",", idList);

            // With an empty set, there is no filter, so every active user is listed as available.
            string sSQLNext = string.Format(@"SELECT uz_id AS [id], uz_Imie+' '+uz_Nazwisko AS [Nazwa] FROM pd_Uzytkownik 
                                                WHERE uz_Status = 1 {0}", s.Length > 0 ? string.Format("AND uz_Id NOT IN({0})", s) : "");

            lDostepni = UzytkownicyLicencji.ResultList(sSQLNext, null, sSQLConn, false);
            radLCDostepni.ItemsSource = lDostepni;

            // An empty IN() would be invalid SQL, so IN(-1) is used when no IDs remain.
            string sSQLNext1 = string.Format(@"SELECT uz_id AS [id], uz_Imie+' '+uz_Nazwisko AS [Nazwa] FROM pd_Uzytkownik 
                                                WHERE uz_Status = 1 {0}", s.Length > 0 ? string.Format("AND uz_Id IN({0})", s) : "AND uz_Id IN(-1)");

            lWybrani = UzytkownicyLicencji.ResultList(sSQLNext1, null, sSQLConn, false);
            radLCWybrani.ItemsSource = lWybrani;

            if (lDostepni == lWybrani)
            {
                lDostepni.Clear();
                radLCDostepni.ItemsSource = lDostepni;
            }
            // This sets the remaining-seats label for the lists that were just loaded.
            IleZostalo();
        }
    }
}
