/*
 * Integration test of the connection-parameters view model against the shared test database. It
 * builds SQL-authenticated settings from the fixture's server and runs a script through the
 * connection they produce. It then checks the server and user test commands, an unreachable
 * server, and finally integrated authentication.
 */
using System.Data.SqlClient;
using DlaNexo_WPF;
using DlaNexo_WPF.ViewModels;
using Pomocne;
using Xunit;

namespace DlaNexo.Tests
{
    /// <summary>
    /// xUnit runs all tests in the Baza collection one after another and gives each the same
    /// fixture instance.
    /// </summary>
    [Collection("Baza")]
    public class ParametryPolaczeniaTests
    {
        private readonly BazaFixture baza;

        public ParametryPolaczeniaTests(BazaFixture baza)
        {
            this.baza = baza;
        }

        [Fact]
        public void ParametryDajaPolaczenieDlaInstalatoraITestow()
        {
            SqlConnectionStringBuilder serwer = new SqlConnectionStringBuilder(baza.Polaczenie);
            ParametryPolaczeniaNexoViewModel po = new ParametryPolaczeniaNexoViewModel { Serwer = serwer.DataSource, AutentykacjaSQL = true, UzytkownikSQL = "sa", HasloSQL = "sa", Podmiot = "Nexo_Demo" };
            Assert.True(po.PolaSQLAktywne);

            // The table is created through the view model's connection but counted through the
            // fixture's own connection, so a count of zero shows the script reached the same
            // database.
            new Instalator().InstallSQLScript("CREATE TABLE Parametry_Test (Id INT)", po.get_Connection);
            using (SqlConnection conn = baza.Otworz())
                Assert.Equal(0, Pomocne.Pomocne.RunSQL(conn, "SELECT COUNT(*) AS Ile FROM Parametry_Test", "Ile"));

            po.TestujSerwer.Execute(null);
            Assert.Equal("✔", po.StatusSerwera);
            po.Uzytkownik = new MyUserComboBoxList { ID = 5, Login = "jkowalski" };
            po.TestujUzytkownika.Execute(null);
            Assert.Equal("✔", po.StatusPodmiotu);
            po.Uzytkownik = new MyUserComboBoxList { ID = 5, Login = "anowak" };
            po.TestujUzytkownika.Execute(null);
            Assert.Equal("✘", po.StatusPodmiotu);

            // The test expects nothing to answer on TCP port 1, given after the comma, so
            // refreshing the subject list must mark the server as failed.
            po.Serwer = "127.0.0.1,1";
            po.OdswiezPodmioty.Execute(null);
            Assert.Equal("✘", po.StatusSerwera);

            po.AutentykacjaSQL = false;
            Assert.False(po.PolaSQLAktywne);
            SqlConnectionStringBuilder zintegrowane = new SqlConnectionStringBuilder(Szyfrowanie.Deszyfrujv2(po.get_Connection));
            Assert.True(zintegrowane.IntegratedSecurity);
            Assert.Equal("Nexo_Demo", zintegrowane.InitialCatalog);
            Assert.Equal("", zintegrowane.UserID);
        }
    }
}
