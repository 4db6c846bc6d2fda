/*
 * Installs five SQL scripts from the resources into the database that the first argument connects
 * to. It then saves a sample license valid for thirty days and prints whether it was saved, along
 * with the key read back for the same program name and version.
 */
using System;
using DlaNexo_WPF;
using DlaNexo_WPF.Properties;

namespace Przyklad
{
    /// <summary>
    /// Instaluje skrypty licencji w bazie, zapisuje licencję programu i odczytuje jej klucz
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The program needs the connection string as its first argument; without one, args[0]
            // throws IndexOutOfRangeException.
            string sConnString = args[0];
            Instalator instalator = new Instalator();
            // The scripts are installed one at a time in array order. The installer gets the
            // connection string after Szyfrujv2, while the Licencja calls below get it unchanged.
            foreach (string skrypt in new[] { Resources.___i_sys_Logi_, Resources.___i_sys_Licencje_, Resources.___i_sys_Parametry_, Resources.___i_sys_Licencja_Daj_, Resources.___i_sys_Licencja_Zmien_ })
                instalator.InstallSQLScript(skrypt, Pomocne.Szyfrowanie.Szyfrujv2(sConnString));

            Licencja licencja = new Licencja("", "Przyklad", "1.0");
            bool bZapisano = licencja.ZapiszLicencjeDB(sConnString, "Przyklad", "1.0", true, "PRZYKLADOWY-KLUCZ", DateTime.Today.AddDays(30), 1, "NR-PRZYKLAD", "Dystrybutor");
            Console.WriteLine("Zapisano licencję: " + bZapisano);
            Console.WriteLine("Klucz z bazy: " + licencja.PobierzLicencjeDB(sConnString, "Przyklad", "1.0"));
        }
    }
}
