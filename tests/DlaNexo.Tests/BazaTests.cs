using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using DlaNexo_WPF;
using Pomocne;
using Xunit;

namespace DlaNexo.Tests
{
    [Collection("Baza")]
    public class BazaTests
    {
        private readonly BazaFixture baza;

        public BazaTests(BazaFixture baza)
        {
            this.baza = baza;
        }

        [Fact]
        public void NexoDajeWlasnaFirmeIUzytkownikow()
        {
            // Both the connection-string overloads and the open-connection overloads must pick the
            // PodmiotMojaFirma row.
            Assert.Equal("526-000-12-46", Nexo.DajNIP(baza.Polaczenie));
            Assert.Equal("Moja Firma", Nexo.DajNazwe(baza.Polaczenie));
            using (SqlConnection conn = baza.Otworz())
            {
                Assert.Equal("526-000-12-46", Nexo.DajNIP(conn));
                Assert.Equal("Moja Firma", Nexo.DajNazwe(conn));
            }
            Assert.Equal("anowak", Nexo.DajLoginDla(6, baza.Polaczenie));
            // An unknown Osoba_Id gives an empty string, not null.
            Assert.Equal("", Nexo.DajLoginDla(99, baza.Polaczenie));
            Assert.Equal("jkowalski", Nexo.DajLoginDla("Jan Kowalski", baza.Polaczenie));
            Assert.Equal("jkowalski", Nexo.DajLoginDla(BazaFixture.GuidKowalskiego, baza.Polaczenie));
            Assert.Equal("Nexo_Demo_1", Nexo.DajDeploymentName("Nexo_Demo", baza.Polaczenie));
        }

        [Fact]
        public void NexoBezSerweraDajePusto()
        {
            // Nothing listens on port 1, and the three-second timeout keeps the failing Open
            // short; every lookup must swallow the failure and return an empty string.
            const string brak = "Data Source=127.0.0.1,1;User ID=sa;Password=sa;Connect Timeout=3";
            Assert.Equal("", Nexo.DajNIP(brak));
            Assert.Equal("", Nexo.DajNazwe(brak));
            Assert.Equal("", Nexo.DajLoginDla(5, brak));
            Assert.Equal("", Nexo.DajDeploymentName("Nexo_Demo", brak));
        }

        [Fact]
        public void PomocneWykonujeSqlIZglaszaBledy()
        {
            using (SqlConnection conn = baza.Otworz())
            {
                Assert.True(Pomocne.Pomocne.RunSQL(conn, "CREATE TABLE Towary (Id INT IDENTITY(1,1) PRIMARY KEY, Nazwa NVARCHAR(50), Cena FLOAT)"));
                Assert.True(Pomocne.Pomocne.RunSQL(conn, "INSERT INTO Towary (Nazwa, Cena) VALUES ('Śruba', 1.5); INSERT INTO Towary (Nazwa, Cena) VALUES ('Nakrętka', 0.25)"));
                // Two, from the two INSERTs in the batch above.
                Assert.Equal(2, Pomocne.Pomocne.RunSQL(conn, "SELECT COUNT(*) AS Ile FROM Towary", "Ile"));
                Assert.Equal("Nakrętka", Pomocne.Pomocne.RunSQLRetString(conn, "SELECT TOP 1 Nazwa FROM Towary ORDER BY Id DESC", "Nazwa"));

                // On a missing table the helpers report failure in different ways: RunSQL gives
                // false, its column overload -2 and RunSQLRetString an empty string. RunSQL with
                // false as its last argument, and Result, throw SqlException instead.
                Assert.False(Pomocne.Pomocne.RunSQL(conn, "INSERT INTO BrakTabeli VALUES (1)"));
                Assert.Equal(-2, Pomocne.Pomocne.RunSQL(conn, "SELECT Ile FROM BrakTabeli", "Ile"));
                Assert.Equal("", Pomocne.Pomocne.RunSQLRetString(conn, "SELECT Ile FROM BrakTabeli", "Ile"));
                Assert.Throws<SqlException>(() => Pomocne.Pomocne.RunSQL(conn, "INSERT INTO BrakTabeli VALUES (1)", false));
                Assert.Throws<SqlException>(() => Pomocne.Pomocne.Result("SELECT Ile FROM BrakTabeli", null, conn));

                DataTable tabela = Pomocne.Pomocne.GetData(new SqlCommand("SELECT Nazwa, Cena FROM Towary ORDER BY Id", conn));
                Assert.Equal(2, tabela.Rows.Count);
                // The FLOAT column comes back as a double, so 1.5 compares equal.
                Assert.Equal(1.5, tabela.Rows[0]["Cena"]);

                // Traced against sp_CzyUserMaPrawo from the fixture: user 6 and warehouse 2 match
                // no row, so only the first and third calls yield true.
                Assert.True(Pomocne.Pomocne.UserMaPrawoDo(conn, 5, "Faktury", "Sprzedaz"));
                Assert.False(Pomocne.Pomocne.UserMaPrawoDo(conn, 6, "Faktury", "Sprzedaz"));
                Assert.True(Pomocne.Pomocne.UserMaPrawoDo(conn, 5, "Faktury", "Sprzedaz", 1));
                Assert.False(Pomocne.Pomocne.UserMaPrawoDo(conn, 5, "Faktury", "Sprzedaz", 2));
            }

            // Of the prices 1.5 and 0.25, only 0.25 is below 1.0, so exactly one row comes back.
            DataTable wynik = Pomocne.Pomocne.Result("SELECT Nazwa FROM Towary WHERE Cena < @cena", new[] { new SqlParameter("@cena", 1.0) }, baza.Polaczenie);
            Assert.Equal("Nakrętka", wynik.Rows[0]["Nazwa"]);
            Assert.Equal(1, wynik.Rows.Count);
            Assert.Throws<SqlException>(() => Pomocne.Pomocne.Result("SELECT Ile FROM BrakTabeli", null, baza.Polaczenie));
            // With true as the last argument the text is run as a stored procedure, and a
            // procedure that does not exist raises SqlException.
            Assert.Throws<SqlException>(() => Pomocne.Pomocne.Result("BrakProcedury", null, baza.Polaczenie, true));
        }

        [Fact]
        public void ComboboxDostajeWierszeJakoIdINazwe()
        {
            List<MyComboBoxList> lista = PomocneComboBox.DajListeCombobox(baza.Polaczenie, "SELECT Osoba_Id AS Value, Nazwa AS Name FROM ModelDanychContainer.Uzytkownicy ORDER BY Osoba_Id");
            // The Value and Name aliases fill the ID and Name of each MyComboBoxList, in the
            // query's order.
            Assert.Equal(new[] { 5, 6 }, lista.ConvertAll(x => x.ID));
            Assert.Equal(new[] { "Jan Kowalski", "Anna Nowak" }, lista.ConvertAll(x => x.Name));
            // kolejne wywołanie dostaje jedyne połączenie z puli, gdy poprzednie je oddało
            string jednoPolaczenie = baza.Polaczenie + ";Max Pool Size=1;Connect Timeout=2";
            // With one pooled connection and a two-second timeout, the second call times out if
            // the first one left its connection open.
            for (int i = 0; i < 2; i++)
                Assert.Equal(2, PomocneComboBox.DajListeCombobox(jednoPolaczenie, "SELECT Osoba_Id AS Value, Nazwa AS Name FROM ModelDanychContainer.Uzytkownicy").Count);
        }

        [Fact]
        public void InstalatorWykonujeZaszyfrowaneCzesciSkryptu()
        {
            string plik = Path.GetTempFileName();
            try
            {
                using (SqlConnection conn = baza.Otworz())
                {
                    // The second write starts with a failing insert, yet Skrypt ends with two
                    // rows: the part after the "GO--" line still runs, while InstallScript returns
                    // false.
                    Zapisz(plik, "CREATE TABLE Skrypt (Id INT)", "GO--", "INSERT INTO Skrypt VALUES (1)");
                    Assert.True(new Instalator().InstallScript(plik, conn));
                    Zapisz(plik, "INSERT INTO BrakTabeli VALUES (1)", "GO--", "INSERT INTO Skrypt VALUES (2)");
                    Assert.False(new Instalator().InstallScript(plik, conn));
                    Assert.Equal(2, Pomocne.Pomocne.RunSQL(conn, "SELECT COUNT(*) AS Ile FROM Skrypt", "Ile"));
                }
            }
            finally
            {
                File.Delete(plik);
            }
        }

        /// <summary>
        /// Each line is encrypted on its own, so the file holds one Szyfrujv2 result per script
        /// line.
        /// </summary>
        private static void Zapisz(string plik, params string[] linie)
        {
            File.WriteAllLines(plik, System.Array.ConvertAll(linie, Szyfrowanie.Szyfrujv2));
        }
    }
}
