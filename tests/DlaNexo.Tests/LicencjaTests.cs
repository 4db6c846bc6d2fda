/*
 * Checks that Licencja stores licence rows and reads back the newest key for a given program and
 * version. A program without rows gives an empty key. The second test first stores a row with the
 * users list "3|7|" by calling the procedure directly. It then checks that a later
 * ZapiszLicencjeDB, which takes no users argument, writes a new row that keeps that list.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DlaNexo_WPF;
using Xunit;

namespace DlaNexo.Tests
{
    [Collection("Baza")]
    public class LicencjaTests
    {
        private readonly BazaFixture baza;

        public LicencjaTests(BazaFixture baza)
        {
            this.baza = baza;
        }

        [Fact]
        public void ZapisanaLicencjaWracaNajnowsza()
        {
            Licencja lic = new Licencja("526-000-12-46", "ProgramA", "1.0");
            DateTime waznosc = new DateTime(2030, 6, 30);
            // Three saves: two for version 1.0, the second through an open connection with demo
            // set and a final argument of 5, and one for version 2.0.
            Assert.True(lic.ZapiszLicencjeDB(baza.Polaczenie, "ProgramA", "1.0", false, "klucz-testowy-1", waznosc, 2, "NR-1", "Dystrybutor"));
            using (SqlConnection conn = baza.Otworz())
                Assert.True(lic.ZapiszLicencjeDB(conn, "ProgramA", "1.0", true, "klucz-testowy-2", waznosc, 3, "NR-1", "Dystrybutor", 5));
            Assert.True(lic.ZapiszLicencjeDB(baza.Polaczenie, "ProgramA", "2.0", false, "klucz-innej-wersji", waznosc, 1, "NR-2", "Dystrybutor"));

            // The later of the two 1.0 saves wins, and the 2.0 row does not affect the 1.0 lookup.
            Assert.Equal("klucz-testowy-2", lic.PobierzLicencjeDB(baza.Polaczenie, "ProgramA", "1.0"));
            Assert.Equal("klucz-innej-wersji", lic.PobierzLicencjeDB(baza.Polaczenie, "ProgramA", "2.0"));
            Assert.Equal("", lic.PobierzLicencjeDB(baza.Polaczenie, "ProgramBezLicencji", "1.0"));
        }

        [Fact]
        public void NowyZapisZachowujeUzytkownikowLicencji()
        {
            DateTime waznosc = new DateTime(2030, 1, 31);
            // The brackets let T-SQL read the hyphenated procedure name, and true runs it as a
            // stored procedure.
            Pomocne.Pomocne.Result("[__i-sys_Licencja_Zmien]", new[] {
                new SqlParameter("@Program", "ProgramU"), new SqlParameter("@Wersja", "1"), new SqlParameter("@CzyDemo", false),
                new SqlParameter("@Licencja", "klucz-u-1"), new SqlParameter("@NrLicencji", "NR-U"), new SqlParameter("@DataWaznosci", waznosc),
                new SqlParameter("@IleStanowisk", 2), new SqlParameter("@Uzytkownicy", "3|7|"), new SqlParameter("@Dystrybutor", "D"), new SqlParameter("@ver", 5) }, baza.Polaczenie, true);
            Assert.True(new Licencja("", "ProgramU", "1").ZapiszLicencjeDB(baza.Polaczenie, "ProgramU", "1", false, "klucz-u-2", waznosc, 2, "NR-U", "D", 5));

            // Ordering by id_licencji descending picks the row written last.
            DataTable wiersz = Pomocne.Pomocne.Result("SELECT TOP 1 Licencja, Uzytkownicy, DataWaznosci, CzyDemo FROM [dbo].[__i-sys_Licencje] WHERE Program=@p ORDER BY id_licencji DESC", new[] { new SqlParameter("@p", "ProgramU") }, baza.Polaczenie);
            Assert.Equal("klucz-u-2", wiersz.Rows[0]["Licencja"]);
            // Carried over from the earlier row, since the second save passed no users.
            Assert.Equal("3|7|", wiersz.Rows[0]["Uzytkownicy"]);
            Assert.Equal(waznosc, wiersz.Rows[0]["DataWaznosci"]);
            // The bit column comes back as a bool.
            Assert.Equal(false, wiersz.Rows[0]["CzyDemo"]);
        }
    }
}
