/*
 * Holds one program's license data, reads and writes it in a SQL table through stored procedures,
 * and checks encrypted license keys against the NIP and program name given to the constructor. The
 * WczytajDaneLicencjiDB variants fill the public properties from the newest row for the program
 * and version, and the ZapiszLicencjeDB overloads send values back through one update procedure.
 * The user list stays encrypted in Uzytkownicy. The add, remove, check and save-users methods
 * decrypt it and work on its '|'-separated ids, and the writing ones re-encrypt it and call
 * ZapiszLicencjeDB(string). That save sends every property, so the data should be loaded first.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Interop;
using Telerik.Windows.Controls;

namespace DlaNexo_WPF
{
    /// <summary>
    /// Obsługa licencji programu przechowywanej w bazie SQL.
    /// </summary>
    public class Licencja
    {
        #region Zmienne prywatne

        /// <summary>
        /// Nip który chcemy sprawdzić na lokalnym kompie. 
        /// </summary>
        private System.String _NIP;

        /// <summary>
        /// Nazwa programu dla którego ma być kontrolowana licencja/klucz.
        /// </summary>
        private System.String _Program;

        private System.String _Wersja;

        /// <summary>
        /// Label set by SprawdzLicencje from the key's demo flag, or to the demo label when the key
        /// is empty.
        /// </summary>
        private System.String _Typ;

        /// <summary>
        /// Expiry text taken from the key as written, kept for the expiry message.
        /// </summary>
        private System.String _Data;

        #endregion Zmienne prywatne

        #region Zmienne publiczne

        /// <summary>
        /// Nazwa klienta
        /// </summary>
        public string _NazwaKlienta { get; set; }

        /// <summary>
        /// Ilość stanowisk pobrana z licencji
        /// </summary>
        public int IleStanowisk { get; private set; }

        /// <summary>
        /// Nazwa dystrybutora pobrana z licencji
        /// </summary>
        public string Dystrybutor { get; private set; }

        /// <summary>
        /// Data ważności licencji
        /// </summary>
        public DateTime DataWaznosci { get; private set; }

        /// <summary>
        /// Czy licencja demo
        /// </summary>
        public bool CzyDemo { get; private set; }

        /// <summary>
        /// Numer licencji
        /// </summary>
        public string NrLicencji { get; private set; }

        /// <summary>
        /// Klucz zwracany z DB 
        /// </summary>
        public string _Licencja { get; private set; }

        /// <summary>
        /// Użytkownicy wstwni licencji do programu jako ciąg Id_Userów po znaku przedzielającym "|"
        /// </summary>
        public string Uzytkownicy { get; private set; }

        /// <summary>
        /// Wersja licencji
        /// </summary>
        public int ver { get; private set; }


        #endregion Zmienne publiczne
       

        #region Funkcje

        /// <summary>
        /// Konstruktor ustawia trzy podstawowe zmienne klasowe
        /// </summary>
        /// <param name="sNIP">Nip licencjonowanego programu</param>
        /// <param name="sProgram">Nazwa programu dla którego sprawdzana jest licencja</param>
        /// <param name="sWersja">Wersja programu dla którego sprawdzana jest licencja</param>
        public Licencja(string sNIP, string sProgram, string sWersja)
        {
            // Only these three values are set here; every public property keeps its default until
            // a load method fills it.
            _NIP = sNIP;
            _Program = sProgram;
            _Wersja = sWersja;
        }

        /// <summary>
        /// Sprawdza klucz licencji: NIP, datę ważności i program
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="sKlucz">Zaszyfrowany klucz licencji</param>
        /// <param name="bKomunikat">Komunikaty podpowie programowi tak/nie</param>
        /// <returns>Czy walidacja przeszła pozytywnie</returns>
        public bool SprawdzLicencje(System.Windows.Interop.IWin32Window hWnd, string sKlucz, bool bKomunikat = true)
        {
            // This stays false unless every check passes or the key is empty. Each failure,
            // including the exception thrown when bKomunikat is false, ends in the catch below, so
            // the caller only ever sees the bool.
            System.Boolean myRes = false;
            System.String myMsg = "";
            string sLicencja = sKlucz;

            try
            {

                // An empty key counts as a demo and passes without being decrypted. A null key
                // throws on Length, and the catch turns that into false.
                if (sLicencja.Length > 0)
                {
                    System.Char[] splitter = { '|' };
                    string sKluczDeszyfrowany = Pomocne.Szyfrowanie.Deszyfrujv2(sLicencja); 
                    // Parts are read by position: 1 is the NIP, 2 the expiry date, 3 the program
                    // name, 4 the demo flag and 5 the seat count. If a part up to index 4 is
                    // missing, the read throws and the result ends as false. A missing or
                    // non-numeric part 5 only makes the seat count fall back to 1.
                    System.String[] result = sKluczDeszyfrowany.Split(splitter);

                    // Dashes are removed on both sides, so a key holding '123-456-78-90' matches a
                    // constructor NIP of '1234567890'.
                    if (result[1].ToString().Replace("-", "") == _NIP.Replace("-", ""))
                    {
                        _Data = result[2].ToString();
                        // Contains is case-sensitive, so only a part with lowercase false is
                        // labelled a full license, and 'False' gives the demo label. Only _Typ is
                        // set here; CzyDemo, used by DajTypLicencji, is untouched.
                        if (result[4].ToString().Contains("false"))
                        {
                            _Typ = "Licencja pełna";
                        }
                        else
                        {
                            _Typ = "Licencja Demo";
                        }
                        try
                        {
                            // This overwrites the IleStanowisk property, so a successful check
                            // replaces any seat count loaded from the database.
                            IleStanowisk = System.Convert.ToInt32(result[5]);
                        }
                        catch
                        {
                            IleStanowisk = 1;
                        }

                        DateTime dToday = System.DateTime.Now;

                        // The key's date is parsed, printed as a short date and parsed again,
                        // which drops its time of day. The key therefore stays valid only until
                        // midnight at the start of the stated day: a date with 18:00 still fails
                        // at any moment on that day. Parsing uses the current culture, so the date
                        // text must match it.
                        if ((dToday.CompareTo(System.DateTime.Parse(System.DateTime.Parse(result[2].ToString()).ToShortDateString()))) < 0)
                        {
                            // The program name must match exactly, including letter case.
                            if (result[3].ToString() == _Program)
                            {
                                myRes = true;
                            }
                            else
                            {
                                myMsg = String.Format("Niezgodne dane programu: '{0}'<>'{1}'\n'{2}'<>'{3}'", result[3].ToString(), _Program, result[1].ToString(), _NIP);
                                // With bKomunikat true a dialog appears; otherwise the thrown
                                // message is caught below, and both paths return false.
                                if (bKomunikat)
                                {
                                    RadWindow.Alert(new DialogParameters
                                    {
                                        Content = (myMsg),
                                        Header = ("Kontrola wersji")
                                    });
                                }
                                else
                                {
                                    throw new Exception(myMsg);
                                }
                            }
                        }
                        else
                        {
                            // The message shows the date text exactly as it appears in the key.
                            myMsg = String.Format("Ważność licencji: '{0}'", _Data);
                            if (bKomunikat)
                            {
                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = (myMsg),
                                    Header = ("Kontrola daty")
                                });
                            }
                            else
                            {
                                throw new Exception(myMsg);
                            }
                        }
                    }
                    else
                    {
                        // The message shows both NIPs in their original form, with dashes.
                        myMsg = String.Format("Niezgodny NIP: '{0}'<>'{1}'", result[1].ToString(), _NIP);
                        if (bKomunikat)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = (myMsg),
                                Header = ("Kontrola NIP")
                            });
                        }
                        else
                        {
                            throw new Exception(myMsg);
                        }
                    }
                }
                else
                {
                    
                    // An empty key passes as a demo without any NIP, date or program check.
                    _Typ = "Licencja Demo";
                    myRes = true;
                    
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
            }

            return myRes;
        }

        /// <summary>
        /// Sprawdzenie wymiaru IloscStanowisk
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="sKlucz">Zaszyfrowany klucz licencji</param>
        /// <param name="iIleStanowisk">Oczekiwana ilość stanowisk</param>
        /// <param name="bKomunikat">Komunikaty podpowie programowi tak/nie</param>
        /// <returns>Czy walidacja przeszła pozytywnie</returns>
        public bool SprawdzIloscStanowisk(System.Windows.Interop.IWin32Window hWnd, string sKlucz, int iIleStanowisk, bool bKomunikat = true)
        {
            // Unlike SprawdzLicencje, an empty key returns false here without any message.
            System.Boolean myRes = false;
            string sLicencja = sKlucz;

            try
            {

                if (sLicencja.Length > 0)
                {
                    System.Char[] splitter = { '|' };
                    // Only part 5, the seat count, is used; NIP, date and program are not checked
                    // here.
                    System.String[] result = (Pomocne.Szyfrowanie.Deszyfrujv2(sLicencja)).Split(splitter);

                    int IleStanowiskWLicencji = 0;
                    try
                    {
                        // A missing or non-numeric seat count counts as 1.
                        IleStanowiskWLicencji = System.Convert.ToInt32(result[5]);
                    }
                    catch
                    {
                        IleStanowiskWLicencji = 1;
                    }

                    // The counts must be equal, not merely within the limit: asking for 3 seats
                    // against a key for 5 fails.
                    if (iIleStanowisk == IleStanowiskWLicencji)
                    {
                        myRes = true;
                    }
                    else
                    {
                        // The message lists the requested count first and the licensed count
                        // second.
                        string myMsg = string.Format("Niezgodna ilość stanowisk: '{0}'<>'{1}'", iIleStanowisk, IleStanowiskWLicencji);
                        if (bKomunikat)
                        {
                            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                            {
                                Content = (myMsg),
                                Header = ("Kontrola ilości stanowisk")
                            });
                        }
                        else
                        {
                            throw new Exception(myMsg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike SprawdzLicencje, failures reach the caller. With bKomunikat false the
                // mismatch message is thrown on, and decryption errors or a null key also
                // propagate.
                throw ex;
            }
            finally
            {
            }

            return myRes;
        }

        /// <summary>
        /// Zwraca pusty klucz dla podanego numeru licencji
        /// </summary>
        /// <param name="sNrLicencji">Numer licencji</param>
        /// <returns>Pusty ciąg</returns>
        public string PobierzKluczDla(string sNrLicencji)
        {
            string Result = "";

            return Result;
        }
        public string PobierzLicencjeDB(string sConStr, string Nazwa, string Wersja)
        {
            string Result = "";

            using (SqlConnection conn = new SqlConnection(sConStr))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Connection = conn;
                    cmd.CommandText = "[__i-sys_Licencja_Daj]";
                    SqlParameter pLicencja = new SqlParameter("@Licencja", System.Data.SqlDbType.VarChar, 4000);
                    pLicencja.Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add(pLicencja);
                    cmd.Parameters.AddWithValue("@Program", Nazwa);
                    cmd.Parameters.AddWithValue("@Wersja", Wersja);
                    cmd.ExecuteNonQuery();
                    Result =System.Convert.ToString(pLicencja.Value);
                }
            }
            return Result;
        }

        /// <summary>
        /// Uses the caller's connection, opening it if needed. On a normal return it closes the
        /// connection even if it was already open on entry, so a caller that needs it afterwards
        /// must reopen it.
        /// </summary>
        public bool WczytajDaneLicencjiDB(System.Data.SqlClient.SqlConnection sqlConnection, bool bKomunikat = true)
        {
            bool Result = false;

            // TOP 1 ordered by id_licencji descending picks the newest row, so the read loop runs
            // at most once. With no matching row the properties stay as they were and the result
            // is false.
            string SQL = "SELECT TOP 1 * FROM [dbo].[__i-sys_Licencje] WHERE Program=@Program AND Wersja=@Wersja ORDER BY id_licencji DESC";

            if (sqlConnection.State != System.Data.ConnectionState.Open) sqlConnection.Open();
            using (SqlCommand myCommand = new SqlCommand(SQL, sqlConnection))
            {
                myCommand.Parameters.AddWithValue("@Program", _Program ?? "");
                myCommand.Parameters.AddWithValue("@Wersja", _Wersja ?? "");
                try
                {
                    using (SqlDataReader myReader = myCommand.ExecuteReader())
                    {
                        if (myReader.HasRows)
                        {
                            while (myReader.Read())
                            {
                                NrLicencji = System.Convert.ToString(myReader["NrLicencji"]);
                                _Licencja = System.Convert.ToString(myReader["Licencja"]);
                                Uzytkownicy = System.Convert.ToString(myReader["Uzytkownicy"]);
                                // On a NULL column, Convert.ToString gives an empty string, but
                                // ToBoolean, ToDateTime and ToInt32 throw InvalidCastException.
                                // That exception is not a SqlException, so it escapes the catch
                                // below.
                                CzyDemo = System.Convert.ToBoolean(myReader["CzyDemo"]);
                                DataWaznosci = System.Convert.ToDateTime(myReader["DataWaznosci"]);
                                IleStanowisk = System.Convert.ToInt32(myReader["IleStanowisk"]);
                                ver = System.Convert.ToInt32(myReader["ver"]);
                                Dystrybutor = System.Convert.ToString(myReader["Dystrybutor"]);
                                Result = true;
                            }
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // Only SqlException is handled: with bKomunikat true it is shown in a dialog
                    // and the method returns false; otherwise it is rethrown.
                    if (bKomunikat)
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = (ex.Message),
                            Header = ("WczytajDemo()")
                        });
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }

            // Skipped if a non-SQL exception escapes above, in which case the connection stays
            // open.
            if (sqlConnection.State == System.Data.ConnectionState.Open) sqlConnection.Close();

            return Result;
        }

        /// <summary>
        /// Pobiera licencje z bazy SQL
        /// </summary>
        /// <param name="sConString">Link połączenia do SQL</param>
        /// <param name="bKomunikat">Komunikaty podpowie programowi tak/nie</param>
        /// <returns>Czy walidacja przeszła pozytywnie</returns>
        public bool WczytajDaneLicencjiDBv5(string sConString, bool bKomunikat = true)
        {
            // Same query, parameters and column mapping as the overload above, but on a connection
            // this method opens and disposes itself, so it is closed on every exit.
            bool Result = false;

            string SQL = "SELECT TOP 1 * FROM [dbo].[__i-sys_Licencje] WHERE Program=@Program AND Wersja=@Wersja ORDER BY id_licencji DESC";

            using (SqlConnection conn = new SqlConnection(sConString))
            {
                conn.Open();
                using (SqlCommand myCommand = new SqlCommand(SQL, conn))
                {
                    myCommand.Parameters.AddWithValue("@Program", _Program ?? "");
                    myCommand.Parameters.AddWithValue("@Wersja", _Wersja ?? "");
                    try
                    {
                        using (SqlDataReader myReader = myCommand.ExecuteReader())
                        {
                            if (myReader.HasRows)
                            {
                                while (myReader.Read())
                                {
                                    NrLicencji = System.Convert.ToString(myReader["NrLicencji"]);
                                    _Licencja = System.Convert.ToString(myReader["Licencja"]);
                                    Uzytkownicy = System.Convert.ToString(myReader["Uzytkownicy"]);
                                    CzyDemo = System.Convert.ToBoolean(myReader["CzyDemo"]);
                                    DataWaznosci = System.Convert.ToDateTime(myReader["DataWaznosci"]);
                                    IleStanowisk = System.Convert.ToInt32(myReader["IleStanowisk"]);
                                    ver = System.Convert.ToInt32(myReader["ver"]);
                                    Dystrybutor = System.Convert.ToString(myReader["Dystrybutor"]);
                                    Result = true;
                                }
                            }
                        }
                    }
                    catch (SqlException ex)
                    {
                        if (bKomunikat)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = (ex.Message),
                                Header = ("WczytajDemo()")
                            });
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Pobiera licencje z bazy SQL
        /// </summary>
        /// <param name="sConString">Link połączenia do SQL</param>
        /// <param name="bKomunikat">Komunikaty podpowie programowi tak/nie</param>
        /// <returns>Czy walidacja przeszła pozytywnie</returns>
        public bool WczytajDaneLicencjiDB(string sConString, bool bKomunikat = true)
        {
            // The body matches WczytajDaneLicencjiDBv5 line for line, so any change to the column
            // mapping must be made in all three loaders.
            bool Result = false;

            string SQL = "SELECT TOP 1 * FROM [dbo].[__i-sys_Licencje] WHERE Program=@Program AND Wersja=@Wersja ORDER BY id_licencji DESC";

            using (SqlConnection conn = new SqlConnection(sConString))
            {
                conn.Open();
                using (SqlCommand myCommand = new SqlCommand(SQL, conn))
                {
                    myCommand.Parameters.AddWithValue("@Program", _Program ?? "");
                    myCommand.Parameters.AddWithValue("@Wersja", _Wersja ?? "");
                    try
                    {
                        using (SqlDataReader myReader = myCommand.ExecuteReader())
                        {
                            if (myReader.HasRows)
                            {
                                while (myReader.Read())
                                {
                                    NrLicencji = System.Convert.ToString(myReader["NrLicencji"]);
                                    _Licencja = System.Convert.ToString(myReader["Licencja"]);
                                    Uzytkownicy = System.Convert.ToString(myReader["Uzytkownicy"]);
                                    CzyDemo = System.Convert.ToBoolean(myReader["CzyDemo"]);
                                    DataWaznosci = System.Convert.ToDateTime(myReader["DataWaznosci"]);
                                    IleStanowisk = System.Convert.ToInt32(myReader["IleStanowisk"]);
                                    ver = System.Convert.ToInt32(myReader["ver"]);
                                    Dystrybutor = System.Convert.ToString(myReader["Dystrybutor"]);
                                    Result = true;
                                }
                            }
                        }
                    }
                    catch (SqlException ex)
                    {
                        if (bKomunikat)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = (ex.Message),
                                Header = ("WczytajDemo()")
                            });
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
            }
            return Result;
        }


        /// <summary>
        /// Zapisuje licencje do bazy SQL
        /// </summary>
        /// <param name="sConString">Link połączenia do SQL</param>
        /// <returns>Czy walidacja przeszła pozytywnie</returns>
        public bool ZapiszLicencjeDB(string sConString)
        {
            // Sends the current property values to the update procedure, plus the present time as
            // @DataGenerowania. Success means the procedure reported at least one affected row; if
            // the procedure uses SET NOCOUNT ON, ExecuteNonQuery returns -1 and this returns
            // false. Errors are not caught.
            bool Result = false;

            using (SqlConnection conn = new SqlConnection(sConString))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Connection = conn;
                    cmd.CommandText = "[__i-sys_Licencja_Zmien]";
                    cmd.Parameters.AddWithValue("@Program", _Program);
                    cmd.Parameters.AddWithValue("@Wersja", _Wersja);
                    cmd.Parameters.AddWithValue("@CzyDemo", CzyDemo);
                    cmd.Parameters.AddWithValue("@Licencja", _Licencja);
                    cmd.Parameters.AddWithValue("@NrLicencji", NrLicencji);
                    cmd.Parameters.AddWithValue("@DataWaznosci", DataWaznosci);
                    cmd.Parameters.AddWithValue("@DataGenerowania", System.DateTime.Now);
                    cmd.Parameters.AddWithValue("@IleStanowisk", IleStanowisk);
                    cmd.Parameters.AddWithValue("@Uzytkownicy", Uzytkownicy);
                    cmd.Parameters.AddWithValue("@Dystrybutor", Dystrybutor);
                    cmd.Parameters.AddWithValue("@ver", ver);

                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        Result = true;
                    }
                }
            }
            return Result;
        }


        /// <summary>
        /// Zapisuje licencje do bazy SQL
        /// </summary>
        /// <param name="sqlConnection">Połączenie do bazy SQL</param>
        /// <param name="Nazwa"></param>
        /// <param name="Wersja"></param>
        /// <param name="CzyDemo"></param>
        /// <param name="Licencja"></param>
        /// <param name="DataWaznosci"></param>
        /// <param name="IleStanowisk"></param>
        /// <param name="NrLicencji"></param>
        /// <param name="Dystrybutor"></param>
        /// <param name="ver"></param>
        /// <returns></returns>
        public bool ZapiszLicencjeDB(System.Data.SqlClient.SqlConnection sqlConnection, string Nazwa, string Wersja, bool CzyDemo, string Licencja, System.DateTime DataWaznosci, int IleStanowisk, string NrLicencji, string Dystrybutor, int ver = 4)
        {
            // The parameters share names with the properties and hide them, so the object's own
            // state is neither read nor updated. No @DataGenerowania is sent, and a connection
            // opened here is left open.
            bool Result = false;

            if (sqlConnection.State != System.Data.ConnectionState.Open) sqlConnection.Open();
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Connection = sqlConnection;
                cmd.CommandText = "[__i-sys_Licencja_Zmien]";
                cmd.Parameters.AddWithValue("@Program", Nazwa);
                cmd.Parameters.AddWithValue("@Wersja", Wersja);
                cmd.Parameters.AddWithValue("@CzyDemo", CzyDemo);
                cmd.Parameters.AddWithValue("@Licencja", Licencja);
                cmd.Parameters.AddWithValue("@DataWaznosci", DataWaznosci);
                cmd.Parameters.AddWithValue("@IleStanowisk", IleStanowisk);
                cmd.Parameters.AddWithValue("@NrLicencji", NrLicencji);
                cmd.Parameters.AddWithValue("@Dystrybutor", Dystrybutor);
                cmd.Parameters.AddWithValue("@ver", ver);

                if (cmd.ExecuteNonQuery() > 0)
                {
                    Result = true;
                }
            }

            return Result;
        }


        /// <summary>
        /// Zapisuje licencje do bazy SQL
        /// </summary>
        /// <param name="sConStr"></param>
        /// <param name="Nazwa"></param>
        /// <param name="Wersja"></param>
        /// <param name="CzyDemo"></param>
        /// <param name="Licencja"></param>
        /// <param name="DataWaznosci"></param>
        /// <param name="IleStanowisk"></param>
        /// <param name="NrLicencji"></param>
        /// <param name="Dystrybutor"></param>
        /// <param name="ver"></param>
        /// <returns></returns>
        public bool ZapiszLicencjeDB(string sConStr, string Nazwa, string Wersja, bool CzyDemo, string Licencja, System.DateTime DataWaznosci, int IleStanowisk, string NrLicencji, string Dystrybutor, int ver = 4)
        {
            // Same parameters as the connection overload but on a connection this method opens and
            // disposes itself. No @DataGenerowania is sent here either.
            bool Result = false;

            using (SqlConnection conn = new SqlConnection(sConStr))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Connection = conn;
                    cmd.CommandText = "[__i-sys_Licencja_Zmien]";
                    cmd.Parameters.AddWithValue("@Program", Nazwa);
                    cmd.Parameters.AddWithValue("@Wersja", Wersja);
                    cmd.Parameters.AddWithValue("@CzyDemo", CzyDemo);
                    cmd.Parameters.AddWithValue("@Licencja", Licencja);
                    cmd.Parameters.AddWithValue("@DataWaznosci", DataWaznosci);
                    cmd.Parameters.AddWithValue("@IleStanowisk", IleStanowisk);
                    cmd.Parameters.AddWithValue("@NrLicencji", NrLicencji);
                    cmd.Parameters.AddWithValue("@Dystrybutor", Dystrybutor);
                    cmd.Parameters.AddWithValue("@ver", ver);

                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        Result = true;
                    }
                }
            }

            return Result;
        }


        /// <summary>
        /// Dodaje użytkownika do licencji jeśli go tam nie ma. Zamienia stringa w bazie i zapisuje. 
        /// </summary>
        /// <param name="sConString">Link informacji o połączeniu z SQL</param>
        /// <param name="id_usera">Użytkownik Id którego mamy dopisać</param>
        /// <returns>Czy wstawienie SQL przebiegło poprawnie</returns>
        public bool DodajUseraDlaLicencjiDB(string sConString, int id_usera)
        {
            // Uzytkownicy must already hold an encrypted list, normally from a load. Every other
            // property is saved unchanged alongside it, so unloaded properties would overwrite the
            // stored row.
            string sResult = "";
            bool Dodaj_User = false;
            bool bZwrotDzialaniaSQL = false;

            string Userz = Pomocne.Szyfrowanie.Deszyfrujv2(this.Uzytkownicy);
            // RemoveEmptyEntries drops the empty part after the trailing '|'. A non-numeric entry
            // makes Convert.ToInt32 below throw FormatException, which reaches the caller.
            string[] Id_Userzy = Userz.Split(new char[] { Convert.ToChar("|") }, StringSplitOptions.RemoveEmptyEntries);
            if (Id_Userzy.Length > 0)
            {
                foreach (string sId in Id_Userzy)
                {
                    // The list is rebuilt with a trailing '|' after each id. For example, '3|7'
                    // becomes '3|7|', and adding id 5 then gives '3|7|5|'.
                    sResult = string.Format("{0}{1}|", sResult, sId);
                    if (Convert.ToInt32(sId) == (id_usera)) //jeśli istnieje to nie dopisujemy ponownie, ale ustawiamy flagę 
                    {
                        // Despite its name, this flag means the id is already on the list; when it
                        // is set, the id is not appended again, so adding 7 to '3|7|' leaves
                        // '3|7|'.
                        Dodaj_User = true;
                    }
                }
            }

            if (!Dodaj_User)
            {
                sResult = string.Format("{0}{1}|", sResult, id_usera);
            }
            // The in-memory list changes before the save, so it stays changed even when the save
            // returns false or throws.
            this.Uzytkownicy = Pomocne.Szyfrowanie.Szyfrujv2(sResult);
            //Oprócz DodajUzytkownicyLicencji trzeba jeszcze zapisać
            bZwrotDzialaniaSQL = ZapiszLicencjeDB(sConString);
            return bZwrotDzialaniaSQL;
        }

        /// <summary>
        /// Usuwa użytkownika z licencji, zamienia stringa w bazie i zapisuje. 
        /// </summary>
        /// <param name="sConString">Link informacji o połączeniu z SQL</param>
        /// <param name="id_usera">Użytkownik Id którego mamy usunąć</param>
        /// <returns>Czy wstawienie SQL przebiegło poprawnie</returns>
        public bool UsunUseraDlaLicencjiDB(string sConString, int id_usera)
        {
            // Every copy of the id is dropped: removing 7 from '3|7|7|' gives '3|'. Removing the
            // last id leaves an empty string, which is encrypted and saved like any other list.
            string sResult = "";
            bool bZwrotDzialaniaSQL = false;

            string Userz = Pomocne.Szyfrowanie.Deszyfrujv2(this.Uzytkownicy);
            if (Userz.Length > 0)
            {
                string[] Id_Userzy = Userz.Split(new char[] { Convert.ToChar("|") }, StringSplitOptions.RemoveEmptyEntries);
                if (Id_Userzy.Length > 0)
                {
                    foreach (string sId in Id_Userzy)
                    {
                        if (!(Convert.ToInt32(sId) == (id_usera))) // Dodaje do listy wszystkich użytkowników poza tym którego chcemy usunąć
                        {
                            sResult = string.Format("{0}{1}|", sResult, sId);
                        }
                    }
                }
            }

            // As in DodajUseraDlaLicencjiDB, the in-memory list is replaced before the save and is
            // not restored if the save fails.
            this.Uzytkownicy = Pomocne.Szyfrowanie.Szyfrujv2(sResult);
            //Oprócz DodajUzytkownicyLicencji trzeba jeszcze zapisać
            bZwrotDzialaniaSQL = ZapiszLicencjeDB(sConString);
            return bZwrotDzialaniaSQL;
        }

        /// <summary>
        /// Sprawdza czy użytkownik o podanym id_usera istnieje w obiekcie licencji
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="id_usera">Id użytkownika</param>
        /// <returns>True jeśli user jest wypisany na licencji</returns>
        public bool CzyUserMaLicencje(System.Windows.Interop.IWin32Window hWnd, int id_usera)
        {
            // Reads only the in-memory list, so it reflects the last load or change, not the
            // database.
            bool sRes = false;

            //dzielenie użytkowników 
            char[] X = { Convert.ToChar("|") };
            //wypisywanie użytkowników w tablicę
            String[] Use = (Pomocne.Szyfrowanie.Deszyfrujv2(this.Uzytkownicy)).Split(X, StringSplitOptions.RemoveEmptyEntries);
            if (Use.Length > 0)
            {
                foreach (String sUs in Use)
                {
                    // The loop stops at the first match. A non-numeric entry reached before the
                    // match throws FormatException to the caller.
                    if (id_usera == Convert.ToInt32(sUs))
                    {
                        //licencja ma usera
                        sRes = true;
                        break;
                    }

                }
            }

            return sRes;
        }

        /// <summary>
        /// Zapisuje użytkowników do licencji
        /// </summary>
        /// <param name="sConString">Link połączenia do SQL</param>
        /// <param name="Userzy">użytkownicy zapisani jako ciąg oddzielany znakiem pionowym</param>
        /// <returns>Czy zapis SQL przeszedł poprawnie</returns>
        public bool ZapiszUserowLicencji(string sConString, string Userzy)
        {
            bool Result = false;

            // Userzy must be the plain '|'-separated id list, such as '3|7|'. It replaces the
            // whole stored list and is encrypted here before being saved with all other
            // properties.
            this.Uzytkownicy = Pomocne.Szyfrowanie.Szyfrujv2(Userzy);
            Result = ZapiszLicencjeDB(sConString);

            return Result;
        }

        #endregion Funkcje

        public string DajNrLicencji
        {
            // Returns the same value as NrLicencji, which is set only by a load.
            get { return this.NrLicencji; }
        }

        public string DajTypLicencji
        {
            // Based on CzyDemo loaded from the database, not on the key checked by
            // SprawdzLicencje, which sets only _Typ and uses different labels.
            get { return CzyDemo == true ? "Licencja demo" : "Licencja terminowa"; }
        }

        public string DajDateLicencji
        {
            // The date is formatted as year-month-day with dashes; before any load it shows
            // DateTime's default value.
            get { return String.Format("{0:yyyy-MM-dd}", DataWaznosci); }
        }

        public int DajIloscStanowisk
        {
            // May come from the database or from the last SprawdzLicencje, whichever ran last.
            get { return this.IleStanowisk; }
        }

        public string DajUzytkownikow
        {
            // Decrypts on every read and returns the plain '|'-separated id list.
            get { return Pomocne.Szyfrowanie.Deszyfrujv2(this.Uzytkownicy); }
        }
    }
}
