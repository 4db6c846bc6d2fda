/*
 * Reads single values from the application database: the tax number and short name of the row
 * marked as the own company, a user's login looked up by numeric id, name or GUID, and a
 * deployment name from a table in a named database. Each method runs one SELECT, keeps the value
 * from the last row read and returns an empty string when no row matches or when it catches an
 * error. The overloads that take a SqlConnection open it if needed and close it afterwards, while
 * the ones that take a connection string create and dispose their own connection. The tax number
 * and name methods catch only SqlException, while the login and deployment methods catch every
 * exception.
 */
using System;
using System.Data.SqlClient;

namespace Pomocne
{
    /// <summary>
    /// Klasa służąca do operacji na bazie danych programu Nexo
    /// </summary>
    public class Nexo
    {
        /// <summary>
        /// Works on the caller's connection. It opens the connection when it is not already open
        /// and closes it after reading, so a connection that was open before the call is closed on
        /// return. If a SqlException is thrown after opening, the close step is skipped and the
        /// connection stays open.
        /// </summary>
        public static string DajNIP(SqlConnection sqlConnection)
        {
            string sNIP = "";
            try
            {
                string sql = "SELECT NIP FROM ModelDanychContainer.Podmioty WHERE __MdmDiscriminator__ ='PodmiotMojaFirma'";
                if (sqlConnection.State != System.Data.ConnectionState.Open)
                    sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection))
                {
                    using (SqlDataReader sqlReader = sqlCommand.ExecuteReader())
                    {
                        // If several rows carry the own-company discriminator, each one overwrites
                        // the last, so the final row read wins. With no rows, the empty string
                        // stays.
                        while (sqlReader.Read())
                        {
                            sNIP = sqlReader["NIP"].ToString();
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Open)
                    sqlConnection.Close();
            }
            catch (SqlException)
            {

            }
            return sNIP;
        }

        /// <summary>
        /// Owns its connection through using. Only SqlException is swallowed, so other errors, such
        /// as an ArgumentException from a malformed connection string, reach the caller.
        /// </summary>
        public static string DajNIP(string sConString)
        {
            string sNIP = "";
            try
            {
                string sql = "SELECT NIP FROM ModelDanychContainer.Podmioty WHERE __MdmDiscriminator__ ='PodmiotMojaFirma'";                
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    using (SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = sqlCommand.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                sNIP = sqlReader["NIP"].ToString();
                            }
                        }
                    }
                    sqlConnection.Close();
                }
            }
            catch (SqlException)
            {

            }
            return sNIP;
        }

        /// <summary>
        /// Same flow as the connection overload of DajNIP, but it reads the short name column. It
        /// has the same rule of closing the connection on success.
        /// </summary>
        public static string DajNazwe(SqlConnection sqlConnection)
        {
            string sNazwaSkrocona = "";
            try
            {
                string sql = "SELECT NazwaSkrocona FROM ModelDanychContainer.Podmioty WHERE __MdmDiscriminator__ ='PodmiotMojaFirma'";                
                if (sqlConnection.State != System.Data.ConnectionState.Open)
                    sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection))
                {
                    using (SqlDataReader sqlReader = sqlCommand.ExecuteReader())
                    {
                        while (sqlReader.Read())
                        {
                            sNazwaSkrocona = sqlReader["NazwaSkrocona"].ToString();
                        }
                    }
                }
                if (sqlConnection.State == System.Data.ConnectionState.Open)
                    sqlConnection.Close();
            }
            catch (SqlException)
            {

            }
            return sNazwaSkrocona;
        }

        /// <summary>
        /// Same flow as the string overload of DajNIP. The connection is closed only by the using
        /// block's dispose.
        /// </summary>
        public static string DajNazwe(string sConString)
        {
            string sNazwaSkrocona = "";
            try
            {
                string sql = "SELECT NazwaSkrocona FROM ModelDanychContainer.Podmioty WHERE __MdmDiscriminator__ ='PodmiotMojaFirma'";
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    using (SqlCommand sqlCommand = new SqlCommand(sql, sqlConnection))
                    {                        
                        using (SqlDataReader sqlReader = sqlCommand.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                sNazwaSkrocona = sqlReader["NazwaSkrocona"].ToString();
                            }
                        }
                    }
                }
            }
            catch (SqlException)
            {

            }
            return sNazwaSkrocona;
        }

        /// <summary>
        /// The whole body catches every exception, so a failed connection and a user with no
        /// matching Osoba_Id both return an empty string, and the caller cannot tell them apart.
        /// </summary>
        public static string DajLoginDla(int idUser, string sConString)
        {
            string sLogin = "";
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    // The integer is formatted straight into the SQL text. For example, idUser 15
                    // gives WHERE Osoba_Id=15.
                    string sql = String.Format("SELECT Login FROM ModelDanychContainer.Uzytkownicy WHERE Osoba_Id={0}", idUser);
                    using (SqlCommand sqlComm = new SqlCommand(sql, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = sqlComm.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                sLogin = sqlReader["Login"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return sLogin;
        }

        public static string DajLoginDla(string sUser, string sConString)
        {
            string sLogin = "";
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    string sql = "SELECT Login FROM ModelDanychContainer.Uzytkownicy WHERE Nazwa=@nazwa";
                    using (SqlCommand sqlComm = new SqlCommand(sql, sqlConnection))
                    {
                        // The name goes in as a parameter, and a null name is sent as an empty
                        // string, which matches only users whose Nazwa is empty.
                        sqlComm.Parameters.AddWithValue("@nazwa", sUser ?? String.Empty);
                        using (SqlDataReader sqlReader = sqlComm.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                sLogin = sqlReader["Login"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return sLogin;
        }

        public static string DajLoginDla(Guid sGUID, string sConString)
        {
            string sLogin = "";
            try
            {                
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    // Guid.ToString gives the hyphenated 36-character form, which is placed inside
                    // a quoted literal compared against the id column.
                    string sql = String.Format("SELECT Login FROM ModelDanychContainer.Uzytkownicy WHERE id='{0}'", sGUID.ToString());
                    using (SqlCommand sqlComm = new SqlCommand(sql, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = sqlComm.ExecuteReader())
                        {
                            while (sqlReader.Read())
                            {
                                sLogin = sqlReader["Login"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return sLogin;
        }


        public static string DajDeploymentName(string sPodmiot, string sConString)
        {
            string sDeploymentName = "";
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(sConString))
                {
                    sqlConnection.Open();

                    // sPodmiot names the database. Each closing bracket is doubled so the name
                    // stays inside the [ ] delimiters, for example a]b becomes [a]]b]. A null
                    // sPodmiot throws inside the try and therefore returns an empty string.
                    string sql = String.Format("SELECT DeploymentName FROM [{0}].[InsLauncher].[InstalledProducts]", sPodmiot.Replace("]", "]]"));
                    using (SqlCommand sqlComm = new SqlCommand(sql, sqlConnection))
                    {
                        using (SqlDataReader sqlReader = sqlComm.ExecuteReader())
                        {
                            // When the table holds several installed products, the last row read
                            // decides the result.
                            while (sqlReader.Read())
                            {
                                sDeploymentName = sqlReader["DeploymentName"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return sDeploymentName;
        }
    }
}
