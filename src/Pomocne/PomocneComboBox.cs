/*
 * Loads and selects items in WPF ComboBoxes from SQL rows. Each row becomes a MyComboBoxList whose
 * int ID and display name are read through SqlDataHelper.GetInt and GetString from configurable
 * columns, "Value" and "Name" by default. ZasilKontrolke fills an existing control over a
 * connection the caller has already opened, DajListeCombobox builds a list on its own connection,
 * and UstawWybrany selects by ID. Loading errors are swallowed, leaving whatever items were added
 * before the failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using PomocneRad;

namespace Pomocne
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PomocneComboBox
    {
        public static void ZasilKontrolke(ref ComboBox Lista, SqlConnection myConn, String sSQL, String sValue = "Value", String sName = "Name")
        {
            try
            {
                // Old items are cleared first, so if the query fails partway the control holds
                // only the rows added before the error.
                if (Lista.Items.Count > 0)
                    Lista.Items.Clear();

                using (SqlCommand komenda = new SqlCommand(sSQL, myConn))
                {
                    using (System.Data.IDataReader reader = komenda.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Lista.Items.Add(new MyComboBoxList()
                            {
                                ID = SqlDataHelper.GetInt(reader, sValue),
                                Name = SqlDataHelper.GetString(reader, sName)
                            });
                        }
                    }                    
                }
            }
            catch
            {
            }
            finally
            {
            }
        }

        /// <summary>
        /// Never returns null. After a failure it returns the rows collected so far, which may be
        /// none.
        /// </summary>
        public static List<MyComboBoxList> DajListeCombobox(String sConnString, string sql, String sValue = "Value", String sName = "Name")
        {
            List<MyComboBoxList> lista = new List<MyComboBoxList>();
            
            try
            {
                using (SqlConnection myConn = new SqlConnection(sConnString))
                {
                    if (myConn.State != ConnectionState.Open)
                        myConn.Open();
                    using (SqlCommand komenda = new SqlCommand(sql, myConn))
                    {
                        using (System.Data.IDataReader reader = komenda.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                lista.Add(new MyComboBoxList()
                                {
                                    ID = SqlDataHelper.GetInt(reader, sValue),
                                    Name = SqlDataHelper.GetString(reader, sName)
                                });
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
            }
            return lista;
        }

        public static void UstawWybrany(ref ComboBox Lista, int iValue)
        {
            // Every item must be a MyComboBoxList. An ItemObject added through the string overload
            // of DodajElement makes the foreach cast throw. The first item with a matching ID is
            // selected, and with no match the current selection is left unchanged.
            List<MyComboBoxList> lista = new List<MyComboBoxList>();
            foreach (MyComboBoxList boxItem in Lista.Items)
            {
                lista.Add(new MyComboBoxList() { ID = boxItem.ID, Name = boxItem.Name });
            }

            for (int i = 0; i < Lista.Items.Count; i++)
            {
                if (lista[i].ID == iValue)
                {
                    Lista.SelectedIndex = i;
                    break;
                }
            }

        }
        public static void DodajElement(ref ComboBox Lista, int iValue, String sName)
        {
            Lista.Items.Add(new MyComboBoxList() { ID = iValue, Name = sName });
        }
        public static void DodajElement(ref ComboBox Lista, string sValue, String sName)
        {
            try
            {
                // Adds an ItemObject, which the ComboBox shows by its key, here sName, because
                // ToString returns the key. Don't mix these with MyComboBoxList items in a control
                // that UstawWybrany will be used on.
                Lista.Items.Add(new ItemObject(sName, sValue));
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Has no ToString override, so a ComboBox without a DisplayMemberPath or an item template
    /// shows the type name instead of Name.
    /// </summary>
    public class MyComboBoxList
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class MyUserComboBoxList
    {
        public int ID { get; set; }
        public string Login { get; set; }
        public string Name { get; set; }
    }
}
