/*
 * Runs SQL scripts against SQL Server by splitting the text at the literal marker GO-- and sending
 * each piece as its own command, because SqlCommand cannot run a script that contains batch
 * separators. InstallScript reads an encrypted file and decrypts each line before splitting.
 * InstallSQLScript(string, SqlConnection) takes plain text and opens the caller's connection if it
 * is closed. The string overload decrypts a connection string and runs the whole text as one
 * command. The first two keep going after a failing batch and report it through a false result.
 */
using System;
using System.Text;
using System.Data.SqlClient;

namespace DlaNexo_WPF
{
    public class Instalator
    {

        #region "Update"

        /// <summary>
        /// Instalacja zaszyfrowanego skryptu zapisanego w pliku
        /// </summary>
        /// <param name="binData">ścieżka do pliku ze skryptem</param>
        /// <param name="myConn">link do połączenia z bazą</param>
        /// <returns></returns>
        public bool InstallScript(string binData, System.Data.SqlClient.SqlConnection myConn)
        {
            bool Result = true;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            String line;
            String[] sep = { "GO--" };

            // Each line is decrypted on its own and the lines are rejoined with line breaks, so
            // the file must hold one encrypted chunk per line. The GO-- marker is searched for in
            // the decrypted text, not the raw file.
            using (System.IO.StreamReader SR = new System.IO.StreamReader(binData))
            {
                while ((line = SR.ReadLine()) != null)
                {
                    sb.AppendLine(Pomocne.Szyfrowanie.Deszyfrujv2(line));
                }
            }
            // Splitting 'A GO-- B' gives the pieces 'A ' and ' B'. Unlike InstallSQLScript, no
            // piece is skipped here, not even an empty or whitespace-only one.
            string[] polecenia = sb.ToString().Split(sep, StringSplitOptions.None);
            foreach (string s in polecenia)
            {
                SqlCommand myCmd = new SqlCommand(s, myConn);
                // A failing batch only clears Result and later batches still run. The connection
                // is not opened here, so the caller must pass it already open.
                try
                {
                    myCmd.ExecuteNonQuery();
                }
                catch
                {
                    Result = false;
                }
                myCmd.Dispose();
            }
            return Result;
        }

        /// <summary>
        /// Instalacja skryptu SQL
        /// </summary>
        /// <param name="skrypt">treść skryptu SQL</param>
        /// <param name="myConn">link do połączenia z bazą</param>
        /// <returns></returns>
        public bool InstallSQLScript(string skrypt, SqlConnection myConn)
        {
            // The connection is left open afterwards. If opening fails, two message boxes appear
            // and the loop still runs, so each batch then fails on the closed connection and shows
            // its own message.
            if (myConn.State != System.Data.ConnectionState.Open)
            {
                try
                {
                    myConn.Open();
                }
                catch (Exception t)
                {
                    System.Windows.MessageBox.Show("Nie można utworzyć połączenia z SQL.\nSpróbuj poprawnie skonfigurować połączenie.\nJeżeli problem będzie się powtarzał skontaktuj się z wydawcą oprogramowania.", "Instalacja skryptu");
                    System.Windows.MessageBox.Show(t.Message);
                }
            }

            bool Result = true;
            String[] sep = { "GO--" };

            string[] polecenia = skrypt.Split(sep, StringSplitOptions.None);
            foreach (string s in polecenia)
            {
                // Only exactly empty pieces are skipped; a piece holding just a line break is
                // still sent.
                if (s != "")
                {
                    SqlCommand myCmd = new SqlCommand(s, myConn);
                    try
                    {
                        myCmd.ExecuteNonQuery();
                    }
                    catch (Exception ee)
                    {
                        // Each failing batch shows its own message box and clears Result, and the
                        // loop moves on to the next piece.
                        Result = false;
                        System.Windows.MessageBox.Show(ee.Message);
                    }
                    myCmd.Dispose();
                }
            }
            return Result;
        }

        /// <summary>
        /// Instalacja instrukcji aktualizacji
        /// </summary>
        /// <param name="scrt"></param>
        /// <param name="ZaszyfrowanymyConn"></param>
        public void InstallSQLScript(string scrt, string ZaszyfrowanymyConn)
        {
            // Any failure, from decryption, connecting or executing, is swallowed and the caller
            // gets no result. The text runs as a single command without the GO-- split, and the
            // reader is never read.
            try
            {
                using (SqlConnection conn = new SqlConnection(Pomocne.Szyfrowanie.Deszyfrujv2(ZaszyfrowanymyConn)))
                {
                    conn.Open();
                    using (SqlCommand command = new SqlCommand(scrt, conn))
                    {
                        try
                        {
                            command.ExecuteReader();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion


    }
}
