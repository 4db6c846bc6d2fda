/*
 * A collection of static helpers: Polish month names, working-day arithmetic over weekends, fixed
 * holiday dates and two Easter-based holidays, Base64 of UTF-16 text, XML serialisation to and
 * from strings, opening and printing files through shell verbs, and SQL runners. DodajDniRoboczych
 * and OdejmijDniRoboczych step day by day through CzyDzienWolny, while IleDniRoboczych repeats the
 * same holiday list inline, so any change to the list has to be made in both places. The PDF
 * helpers first write bytes to a fresh temporary file and then pass its path to the open or print
 * helpers. The SQL helpers that take a SqlConnection expect it to be open already, except Result
 * and GetData, which deal with a closed one themselves. RunSQL and RunSQLRetString either swallow
 * errors and return a marker value or rethrow them, depending on a flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.Windows;
using PomocneRad;

namespace Pomocne
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Pomocne
    {
        /// <summary>
        /// Only 1 to 12 map to a month name. Any other number, including 0 or 13, returns the
        /// fallback text and never throws.
        /// </summary>
        public static string NazwaMiesiaca(int i)
        {
            switch (i)
            {
                case 1: return "Styczeń";
                case 2: return "Luty";
                case 3: return "Marzec";
                case 4: return "Kwiecień";
                case 5: return "Maj";
                case 6: return "Czerwiec";
                case 7: return "Lipiec";
                case 8: return "Sierpień";
                case 9: return "Wrzesień";
                case 10: return "Październik";
                case 11: return "Listopad";
                case 12: return "Grudzień";
                default: return "Brak takiego miesiąca";
            }
        }
        /// <summary>
        /// Metoda odpowiedzialna za dodawanie dni roboczych (wykluczając weekendy oraz dni wolne od pracy)
        /// </summary>
        /// <param name="startDate">Data początkowa</param>
        /// <param name="iIleDni">Ilość dni do dodania</param>
        public static DateTime DodajDniRoboczych(DateTime startDate, int iIleDni)
        {
            // Each pass moves one calendar day forward and then skips any free days, so for a
            // positive count the result always falls on a working day. Example: Friday 2 May 2025
            // plus 1 moves to Saturday 3 May, which is free, then Sunday 4 May, also free, and
            // ends on Monday 5 May. A count of zero or less returns startDate unchanged, even if
            // that day is free. The time of day is kept.
            DateTime endDate = startDate;
            for (int i = 1; i <= iIleDni; i++)
            {
                endDate = endDate.AddDays(1);
                while (CzyDzienWolny(endDate))
                    endDate = endDate.AddDays(1);
            }
            return endDate;
        }
        /// <summary>
        /// Metoda odpowiedzialna za odejmowanie dni roboczych (wykluczając weekendy oraz dni wolne od pracy)
        /// </summary>
        /// <param name="startDate">Data początkowa</param>
        /// <param name="iIleDni">Ilość dni do odjęcia</param>
        public static DateTime OdejmijDniRoboczych(DateTime startDate, int iIleDni)
        {
            // Mirrors DodajDniRoboczych by stepping backwards: each counted day moves back one day
            // and then keeps moving back past free days. A count of zero or less returns startDate
            // as it is.
            DateTime endDate = startDate;
            for (int i = 1; i <= iIleDni; i++)
            {
                endDate = endDate.AddDays(-1);
                while (CzyDzienWolny(endDate))
                    endDate = endDate.AddDays(-1);
            }
            return endDate;
        }

        /// <summary>
        /// Metoda sprawdza czy dana data jest dniem wolnym (Sobota, Niedziela lub Dzień wolny od pracy
        /// </summary>
        /// <param name="currentDate">Data, którą mamy sprawdzić</param>
        private static bool CzyDzienWolny(DateTime currentDate)
        {
            bool wolny = false;
            // Weekends are decided first. The holiday list and the Easter calculation run only for
            // Monday to Friday, because a holiday that falls on a weekend is already a free day.
            switch (currentDate.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                case DayOfWeek.Sunday:
                    {
                        wolny = true;
                        break;
                    }
                default:
                    {
                        if ((((currentDate.Day == 1) && (currentDate.Month == 1)) ||
                             ((currentDate.Day == 06) && (currentDate.Month == 1))) ||
                             ((currentDate.Day == 01) && (currentDate.Month == 05)) ||
                             ((currentDate.Day == 03) && (currentDate.Month == 05)) ||
                             ((currentDate.Day == 15) && (currentDate.Month == 08)) ||
                             ((currentDate.Day == 01) && (currentDate.Month == 11)) ||
                             ((currentDate.Day == 11) && (currentDate.Month == 11)) ||
                             ((currentDate.Day == 25) && (currentDate.Month == 12)) ||
                             ((currentDate.Day == 26) && (currentDate.Month == 12)) ||
                             CzyRuchomeSwieto(currentDate)
                        )
                        {
                            wolny = true;
                        }
                        break;
                    }
            }
            return wolny;
        }

        /// <summary>
        /// Metoda sprawdza czy dana data jest ruchomym dniem wolnym od pracy wypadającym w dzień roboczy (Poniedziałek Wielkanocny, Boże Ciało)
        /// </summary>
        /// <param name="currentDate">Data, którą mamy sprawdzić</param>
        private static bool CzyRuchomeSwieto(DateTime currentDate)
        {
            // Niedziela Wielkanocna wg algorytmu Meeusa/Jonesa/Butchera
            int y = currentDate.Year;
            // The integer divisions here must stay integer divisions, since the formula depends on
            // truncation. The whole calculation uses only the year of currentDate.
            int a = y % 19, b = y / 100, c = y % 100;
            int h = (19 * a + b - b / 4 - (b - (b + 8) / 25 + 1) / 3 + 15) % 30;
            int l = (32 + 2 * (b % 4) + 2 * (c / 4) - h - c % 4) % 7;
            int m = (a + 11 * h + 22 * l) / 451;
            // Month and day both come from the same sum. For 2024: a=10, b=20, c=24, h=4, l=5,
            // m=0, so the sum is 123, giving month 123/31=3 and day 123%31+1=31, which is Easter
            // Sunday on 31 March 2024.
            DateTime wielkanoc = new DateTime(y, (h + l - 7 * m + 114) / 31, (h + l - 7 * m + 114) % 31 + 1);
            // Only Easter Monday (+1 day) and the Thursday 60 days later are checked, for example
            // 1 April and 30 May in 2024. Comparing Date values ignores the time of day.
            return currentDate.Date == wielkanoc.AddDays(1) || currentDate.Date == wielkanoc.AddDays(60);
        }
        /// <summary>
        /// Metoda zwraca ilość dni roboczych pomiędzy daną datą początkową i końcową
        /// </summary>
        public static int IleDniRoboczych(DateTime startDate, DateTime endDate)
        {
            // Counts working days including both ends. TimeSpan.Days drops partial days, so Monday
            // 10:00 to Tuesday 09:00 checks only Monday. If endDate is before startDate, Days is
            // negative, the loop never runs and the result is 0. A Monday to Friday week with no
            // holidays gives 5.
            int iDni = 0;

            TimeSpan objTimeSpan = endDate.Subtract(startDate); 
            for (int i = 0; i <= objTimeSpan.Days; i++)
            {
                DateTime tmpD = startDate.AddDays(i);
                if (tmpD.DayOfWeek != DayOfWeek.Saturday && tmpD.DayOfWeek != DayOfWeek.Sunday && 
                    !(((tmpD.Day == 1) && (tmpD.Month == 1)) ||
                      ((tmpD.Day == 06) && (tmpD.Month == 1)) ||
                      ((tmpD.Day == 01) && (tmpD.Month == 05)) ||
                      ((tmpD.Day == 03) && (tmpD.Month == 05)) ||
                      ((tmpD.Day == 15) && (tmpD.Month == 08)) ||
                      ((tmpD.Day == 01) && (tmpD.Month == 11)) ||
                      ((tmpD.Day == 11) && (tmpD.Month == 11)) ||
                      ((tmpD.Day == 25) && (tmpD.Month == 12)) ||
                      ((tmpD.Day == 26) && (tmpD.Month == 12)) ||
                      CzyRuchomeSwieto(tmpD)))
                {
                    iDni++;
                }
            }
            return iDni;
        }
        /// <summary>
        /// Metoda szyfruje przekazany tekst
        /// </summary>
        /// <param name="toEncode">Tekst, który chcemy poddać szyfrowaniu</param>
        public static string EncodeTo64(string toEncode)
        {
            // UTF-16 little-endian bytes are converted to Base64, so "A" becomes bytes 41 00 and
            // then "QQA=". The result is plain Base64, which DecodeFrom64 or any Base64 decoder
            // reverses.
            byte[] toEncodeAsBytes
                  = System.Text.Encoding.Unicode.GetBytes(toEncode);
            string returnValue
                  = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        /// <summary>
        /// Metoda deszyfruje przekazany tekst
        /// </summary>
        /// <param name="encodedData">Tekst, który chcemy poddać deszyfrowaniu</param>
        /// <returns></returns>
        public static string DecodeFrom64(string encodedData)
        {
            // Expects Base64 made from UTF-16 bytes, as EncodeTo64 produces. Malformed Base64
            // throws FormatException to the caller, and Base64 made from UTF-8 text decodes into
            // wrong characters.
            byte[] encodedDataAsBytes
                = System.Convert.FromBase64String(encodedData);
            string returnValue =
               System.Text.Encoding.Unicode.GetString(encodedDataAsBytes);
            return returnValue;
        }

        /// <summary>
        /// Metoda służy do serializacji obiektu do xml'a
        /// </summary>
        /// <param name="objectInstance">Obiekt poddany serializacji</param>
        public static string XmlSerializeToString(object objectInstance)
        {
            // The serializer is built from the runtime type, so a derived object is written as its
            // own type. A null argument throws at GetType. Because the text is written through a
            // StringWriter, the XML declaration states utf-16.
            XmlSerializer serializer = new XmlSerializer(objectInstance.GetType());
            StringBuilder sb = new StringBuilder();

            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, objectInstance);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Metoda służy do deserializacji stringa do obietku wybranego typu
        /// </summary>
        /// <typeparam name="T">Typ, na który chcemy poddać deserializacji</typeparam>
        /// <param name="objectData">String do deserializacji</param>
        /// <returns></returns>
        public static T XmlDeserializeFromString<T>(string objectData)
        {
            // The XML root must match what XmlSerializer expects for T. If it does not,
            // Deserialize throws InvalidOperationException, which reaches the caller.
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        /// <summary>
        /// Metoda służy do deserializacji stringa do obietku wybranego typu
        /// </summary>
        /// <param name="objectData">String do deserializacji</param>
        /// <param name="type">Typ, na który chcemy poddać deserializacji</param>
        /// <returns></returns>
        public static object XmlDeserializeFromString(string objectData, Type type)
        {
            // A new XmlSerializer is built on every call. Nothing is caught here, so a null
            // objectData or malformed XML throws to the caller.
            var serializer = new XmlSerializer(type);
            object result;

            using (TextReader reader = new StringReader(objectData))
            {
                result = serializer.Deserialize(reader);
            }

            return result;
        }

        public static byte[] WczytajPlik(string sPlik)
        {
            byte[] mydata;
           
            // Opens the file read-only, so a missing path or a denied access throws to the caller.
            // The array is sized to the file length found at open time.
            using (FileStream fsSource = new FileStream(sPlik, FileMode.Open, FileAccess.Read))
            {
                mydata = new byte[fsSource.Length];
                fsSource.Read(mydata, 0, (int)fsSource.Length);
                fsSource.Close();
            }
            return mydata;
        }

        /// <summary>
        /// Starts the file with the shell "Open" verb, which uses the program registered for its
        /// extension.
        /// </summary>
        public static void OtworzPlik(string file, bool bCzekaj = false)
        {
            using (System.Diagnostics.Process fileopener = new System.Diagnostics.Process())
            {
                fileopener.StartInfo.FileName = file;
                fileopener.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                fileopener.StartInfo.Verb = "Open";
                fileopener.StartInfo.CreateNoWindow = true;
                fileopener.Start();

                // When bCzekaj is set, the calling thread waits 2 seconds and then polls CzyZajety
                // until the file can be opened for writing, meaning the viewer has let go of it.
                // Each poll sleeps at least 500 ms, and this blocks until then.
                if (bCzekaj)
                {
                    System.Threading.Thread.Sleep(2000);
                    while (CzyZajety(file)) { }
                }
            }
        }

        public static bool CzyZajety(string sPlik)
        {
            // Returns true only when the file exists and opening it for writing throws something
            // other than UnauthorizedAccessException, such as an IOException from a sharing lock
            // held by another process. A missing file, a successful open or denied access all give
            // false. Example: a document held open by an editor throws IOException, the empty
            // catch leaves the flag true, and OtworzPlik keeps polling.
            bool bZajety = true;
            try
            {
                if (System.IO.File.Exists(sPlik))
                {
                    System.Threading.Thread.Sleep(500);
                    using (FileStream InputStream = System.IO.File.Open(sPlik, FileMode.Open, FileAccess.Write))
                    {
                        bZajety = false;
                        InputStream.Close();
                        System.Threading.Thread.Sleep(500);
                    }
                }
                else
                {
                    bZajety = false;
                }
            }
            catch (UnauthorizedAccessException)
            {
                bZajety = false;
            }
            catch
            {
            }
            return bZajety;
        }

        public static void WydrukujPDFzPliku(string file)
        {
            using (System.Diagnostics.Process fileopener = new System.Diagnostics.Process())
            {
                fileopener.StartInfo.FileName = file;
                fileopener.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // The "PrintTo" verb asks the registered handler to print the file with a hidden
                // window. The call waits up to 4 seconds for that process to exit. Disposing the
                // Process object releases only the handle and does not end the process.
                fileopener.StartInfo.Verb = "PrintTo";
                fileopener.StartInfo.CreateNoWindow = true;
                fileopener.Start();
                fileopener.WaitForExit(4000);
            }
        }

        /// <summary>
        /// Same shell "Open" launch as OtworzPlik, but it never waits.
        /// </summary>
        public static void OtworzPDFzPliku(string file)
        {
            using (System.Diagnostics.Process fileopener = new System.Diagnostics.Process())
            {
                fileopener.StartInfo.FileName = file;
                fileopener.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                fileopener.StartInfo.Verb = "Open";
                fileopener.StartInfo.CreateNoWindow = true;
                fileopener.Start();
            }
        }

        /// <summary>
        /// A null array does nothing, while an empty array still writes and prints a zero-length
        /// file.
        /// </summary>
        public static void WydrukujPDF(byte[] b)
        {
            if (b != null)
            {
                string file;
                // Draws GUID-based names in the temp folder until one does not exist, so an
                // existing file is never overwritten.
                do
                {
                    file = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + ".pdf";
                }
                while (System.IO.File.Exists(file));

                // The bytes are written one at a time, then flushed and closed before printing so
                // the handler sees the whole file. The temporary file stays in the temp folder
                // after the call.
                System.IO.FileStream stream = System.IO.File.OpenWrite(file);
                for (int i = 0; i < b.Length; ++i)
                {
                    stream.WriteByte(b[i]);
                }
                stream.Flush();
                stream.Close();

                WydrukujPDFzPliku(file);
            }
        }

        /// <summary>
        /// Same temp-file steps as WydrukujPDF, but the file is opened for viewing instead of
        /// printed, and it also stays in the temp folder.
        /// </summary>
        public static void PokazPDF(byte[] b)
        {
            if (b != null)
            {
                string file;
                do
                {
                    file = System.IO.Path.GetTempPath() + System.Guid.NewGuid().ToString() + ".pdf";
                }
                while (System.IO.File.Exists(file));

                System.IO.FileStream stream = System.IO.File.OpenWrite(file);
                for (int i = 0; i < b.Length; ++i)
                {
                    stream.WriteByte(b[i]);
                }
                stream.Flush();
                stream.Close();

                OtworzPDFzPliku(file);
            }
        }

        #region SQL_Connection

        /// <summary>
        /// Runs a statement on a connection that is already open, since it does not open one.
        /// Returns true once ExecuteNonQuery completes, whatever the number of affected rows. With
        /// bWyswietlError true, the default, errors are swallowed and false is returned. With
        /// false, they are rethrown.
        /// </summary>
        public static Boolean RunSQL(SqlConnection connection, String sSQL, Boolean bWyswietlError = true)
        {
            Boolean bWynik = false;
            try
            {
                using (SqlCommand comm = new SqlCommand())
                {
                    comm.CommandType = CommandType.Text;
                    comm.Connection = connection;
                    comm.CommandText = sSQL;
                    comm.ExecuteNonQuery();

                    bWynik = true;
                }
            }
            catch (SqlException sqlEx)
            {
                if (bWyswietlError)
                {
                }
                else throw sqlEx;
            }
            catch (Exception err)
            {
                if (bWyswietlError)
                {
                }
                else throw err;
            }
            return bWynik;
        }

        public static int RunSQL(SqlConnection connection, String sSQL, String sPoleWynik, Boolean bWyswietlError = true)
        {
            // -2 is the marker result: no row was returned, or an error was swallowed.
            int iWynik = -2;
            try
            {
                using (SqlCommand comm = new SqlCommand())
                {
                    comm.CommandType = CommandType.Text;
                    comm.Connection = connection;
                    comm.CommandText = sSQL;

                    using (SqlDataReader reader = comm.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                // Reads only the first row and parses the named column through its
                                // text. A value of 7 gives 7, while NULL or "3.5" throws
                                // FormatException, which becomes -2 when errors are swallowed. A
                                // missing column name throws IndexOutOfRangeException and is
                                // handled the same way.
                                iWynik = Int32.Parse(reader[sPoleWynik].ToString());
                            }
                        }
                    }
                }
            }
            catch (SqlException sqlEx)
            {
                if (bWyswietlError)
                {
                }
                else throw sqlEx;
            }
            catch (Exception err)
            {
                if (bWyswietlError)
                {
                }
                else throw err;


            }
            finally
            {
            }
            return iWynik;
        }

        public static string RunSQLRetString(SqlConnection connection, String sSQL, String sPoleWynik, Boolean bWyswietlError = true)
        {
            // An empty string comes back when there is no row, when the first row holds NULL
            // (DBNull's text is empty), or when an error is swallowed, so callers cannot tell
            // these cases apart.
            string sWynik = "";
            try
            {
                using (SqlCommand comm = new SqlCommand())
                {
                    comm.CommandType = CommandType.Text;
                    comm.Connection = connection;
                    comm.CommandText = sSQL;

                    using (SqlDataReader reader = comm.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                sWynik = reader[sPoleWynik].ToString();
                            }
                        }
                    }
                }
            }
            catch (SqlException sqlEx)
            {
                if (bWyswietlError)
                {
                }
                else throw sqlEx;
                // This is reached only when bWyswietlError is true, because the other branch has
                // already rethrown.
                sWynik = "";
            }
            catch (Exception err)
            {
                if (bWyswietlError)
                {
                }
                else throw err;
                sWynik = "";


            }
            finally
            {
            }
            return sWynik;
        }

        public static DataTable GetData(SqlCommand command)
        {
            // SqlDataAdapter.Fill opens a closed connection itself and closes it again afterwards,
            // while it leaves an already-open connection open.
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = command;

            DataTable table = new DataTable();
            adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// Unlike RunSQL, every error goes to the caller unchanged. If the connection is closed, it
        /// is opened and then left open on return.
        /// </summary>
        public static DataTable Result(string query, SqlParameter[] parameters, SqlConnection connection)
        {
            DataTable resultTable = new DataTable();

            try
            {
                using (SqlCommand command = connection.CreateCommand())
                {
                    // A CommandTimeout of 0 lets the query run with no time limit.
                    command.CommandTimeout = 0;
                    command.CommandText = query;
                    command.CommandType = CommandType.Text;

                    // Pass fresh SqlParameter objects on each call, because a parameter already
                    // held by one command's collection cannot be added to another.
                    if (parameters != null)
                        command.Parameters.AddRange(parameters);

                    if (command.Connection.State != ConnectionState.Open)
                        command.Connection.Open();

                    using (var reader = command.ExecuteReader())
                    {
                        resultTable.Load(reader);
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Opens and disposes its own connection, and errors go to the caller. A three-argument
        /// call binds to this overload rather than the one with the optional bCzySP, because C#
        /// prefers the candidate that needs no default values. The query is therefore always run as
        /// text.
        /// </summary>
        public static DataTable Result(string query, SqlParameter[] parameters, string connectionString)
        {
            DataTable resultTable = new DataTable();

            try
            {
                using (SqlConnection _conn = new SqlConnection(connectionString))
                {
                    _conn.Open();

                    using (SqlCommand command = _conn.CreateCommand())
                    {
                        command.CommandTimeout = 0;
                        command.CommandText = query;
                        command.CommandType = CommandType.Text;

                        if (parameters != null)
                            command.Parameters.AddRange(parameters);

                        using (var reader = command.ExecuteReader())
                        {
                            resultTable.Load(reader);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }

            return resultTable;
        }
                /// <summary>
                /// The stored procedure form is reached only when bCzySP is passed explicitly. When
                /// true, query holds the procedure name and the parameters are bound by name.
                /// </summary>
                public static DataTable Result(string query, SqlParameter[] parameters, string connectionString, bool bCzySP = false)
        {
            DataTable resultTable = new DataTable();

            try
            {
                using (SqlConnection _conn = new SqlConnection(connectionString))
                {
                    _conn.Open();

                    using (SqlCommand command = _conn.CreateCommand())
                    {
                        command.CommandTimeout = 0;
                        command.CommandText = query;
                        command.CommandType = bCzySP ? CommandType.StoredProcedure : CommandType.Text;

                        if (parameters != null)
                            command.Parameters.AddRange(parameters);

                        using (var reader = command.ExecuteReader())
                        {
                            resultTable.Load(reader);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }

            return resultTable;
        }

        /// <summary>
        /// Metoda służy do sprawdzania, czy użytkownik ma prawo do funkcji przekazanej jako parametr. Zwraca true, gdy użytkownik ma prawo lub false, gdy nie ma prawa.
        /// </summary>
        /// <param name="idUsera">ID użytkownika, dla którego sprawdzamy prawa</param>
        /// <param name="sUprawnienie">Nazwa funkcji, do której mamy sprawdzić prawa</param>
        /// <param name="sModul">Nazwa modułu do którego należy dana funkcja</param>
        public static bool UserMaPrawoDo(SqlConnection connection, int idUsera, string sUprawnienie, string sModul)
        {
            // Runs the permission procedure on a connection the caller has already opened. The
            // right counts as granted when the first result set has any row at all, and its
            // contents are never read. Any exception, such as a closed connection or a missing
            // procedure, gives false. Null names are sent as empty strings.
            bool bWynik = false;
            try
            {
                using (SqlCommand comm = new SqlCommand())
                {
                    comm.CommandType = CommandType.Text;
                    comm.Connection = connection;
                    comm.CommandText = "EXEC sp_CzyUserMaPrawo @idUsera, @uprawnienie, @modul";
                    comm.Parameters.AddWithValue("@idUsera", idUsera);
                    comm.Parameters.AddWithValue("@uprawnienie", sUprawnienie ?? String.Empty);
                    comm.Parameters.AddWithValue("@modul", sModul ?? String.Empty);
                    using (SqlDataReader reader = comm.ExecuteReader())
                    {                        
                        if (reader.HasRows)
                        {
                            bWynik = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
            }
            return bWynik;
        }

        public static bool UserMaPrawoDo(SqlConnection connection, int idUsera, string sUprawnienie, string sModul, int idMagazynu)
        {
            // Same check as the three-argument overload, with the warehouse id passed as a fourth
            // argument to the same procedure.
            bool bWynik = false;
            try
            {
                using (SqlCommand comm = new SqlCommand())
                {
                    comm.CommandType = CommandType.Text;
                    comm.Connection = connection;
                    comm.CommandText = "EXEC sp_CzyUserMaPrawo @idUsera, @uprawnienie, @modul, @idMagazynu";
                    comm.Parameters.AddWithValue("@idUsera", idUsera);
                    comm.Parameters.AddWithValue("@uprawnienie", sUprawnienie ?? String.Empty);
                    comm.Parameters.AddWithValue("@modul", sModul ?? String.Empty);
                    comm.Parameters.AddWithValue("@idMagazynu", idMagazynu);
                    using (SqlDataReader reader = comm.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            bWynik = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
            }
            return bWynik;
        }
        #endregion
    }
}
