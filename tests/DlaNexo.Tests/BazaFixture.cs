/*
 * Builds the shared database once for every test class in the "Baza" collection. The server field
 * starts listening while the fixture is being constructed, so Port is already known when the
 * connection string is built. Each setup statement then runs on its own freshly opened connection.
 * xUnit creates one instance for the whole collection, so tables and rows added by one test are
 * seen by the others, and Dispose stops the listener after the last test.
 */
using System;
using System.Data.SqlClient;
using DlaNexo_WPF;
using DlaNexo_WPF.Properties;
using Xunit;

namespace DlaNexo.Tests
{
    /// <summary>
    /// Stand-in SQL Server on a free port, with the five resource scripts installed by Instalator
    /// and the host ERP's tables that the jobs read.
    /// </summary>
    public class BazaFixture : IDisposable
    {
        /// <summary>
        /// Stored as the Id of the Jan Kowalski row below; a test looks his login up by this same
        /// Guid, so both places must use this one value.
        /// </summary>
        public static readonly Guid GuidKowalskiego = new Guid("6f1c2b1e-0d7a-4c3e-9a51-2a4d8c0e7b11");
        private readonly SqlServer.TdsServer serwer = new SqlServer.TdsServer(0);

        public BazaFixture()
        {
            Polaczenie = "Data Source=127.0.0.1," + serwer.Port + ";User ID=sa;Password=sa";
            Instalator instalator = new Instalator();
            // Each script gets the connection string after Pomocne.Szyfrowanie.Szyfrujv2, not the
            // plain one.
            foreach (string skrypt in new[] { Resources.___i_sys_Logi_, Resources.___i_sys_Licencje_, Resources.___i_sys_Parametry_, Resources.___i_sys_Licencja_Daj_, Resources.___i_sys_Licencja_Zmien_ })
                instalator.InstallSQLScript(skrypt, Pomocne.Szyfrowanie.Szyfrujv2(Polaczenie));

            Wykonaj("CREATE SCHEMA ModelDanychContainer");
            Wykonaj("CREATE SCHEMA InsLauncher");
            // Only the 'Moja Firma' row has the PodmiotMojaFirma discriminator, and the tests
            // expect its NIP and name, not those of the two contractor rows.
            Wykonaj(@"CREATE TABLE ModelDanychContainer.Podmioty (Id INT IDENTITY(1,1) PRIMARY KEY, NIP NVARCHAR(20), NazwaSkrocona NVARCHAR(100), __MdmDiscriminator__ NVARCHAR(50));
                INSERT INTO ModelDanychContainer.Podmioty (NIP, NazwaSkrocona, __MdmDiscriminator__) VALUES ('111-111-11-11', 'Kontrahent', 'PodmiotKontrahent');
                INSERT INTO ModelDanychContainer.Podmioty (NIP, NazwaSkrocona, __MdmDiscriminator__) VALUES ('526-000-12-46', 'Moja Firma', 'PodmiotMojaFirma');
                INSERT INTO ModelDanychContainer.Podmioty (NIP, NazwaSkrocona, __MdmDiscriminator__) VALUES ('222-222-22-22', 'Dostawca', 'PodmiotKontrahent')");
            // Osoba_Id 5 and 6 are the ids the tests pass to DajLoginDla and expect back from the
            // combo-box query in that order.
            Wykonaj(@"CREATE TABLE ModelDanychContainer.Uzytkownicy (Id NVARCHAR(36), Osoba_Id INT, Login NVARCHAR(50), Nazwa NVARCHAR(100));
                INSERT INTO ModelDanychContainer.Uzytkownicy VALUES ('" + GuidKowalskiego + @"', 5, 'jkowalski', 'Jan Kowalski');
                INSERT INTO ModelDanychContainer.Uzytkownicy VALUES ('0b7e6c52-3f4a-4d1b-8e2c-9a1f5d3c7e20', 6, 'anowak', 'Anna Nowak')");
            // The only deployment row; the test asks with "Nexo_Demo" and expects this full name
            // back.
            Wykonaj(@"CREATE TABLE InsLauncher.InstalledProducts (DeploymentName NVARCHAR(100));
                INSERT INTO InsLauncher.InstalledProducts VALUES ('Nexo_Demo_1')");
            // Yields a row only for user 5 with 'Faktury' and 'Sprzedaz' and warehouse NULL or 1.
            // For example, (5, 'Faktury', 'Sprzedaz', 2) matches nothing and (6, 'Faktury',
            // 'Sprzedaz') matches nothing.
            Wykonaj(@"CREATE PROCEDURE sp_CzyUserMaPrawo @idUsera INT, @uprawnienie NVARCHAR(100), @modul NVARCHAR(100), @idMagazynu INT = NULL
                AS SELECT 1 AS Prawo WHERE @idUsera = 5 AND @uprawnienie = 'Faktury' AND @modul = 'Sprzedaz' AND (@idMagazynu IS NULL OR @idMagazynu = 1)");
        }

        public string Polaczenie { get; }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it.
        /// </summary>
        public SqlConnection Otworz()
        {
            SqlConnection conn = new SqlConnection(Polaczenie);
            conn.Open();
            return conn;
        }

        private void Wykonaj(string sql)
        {
            using (SqlConnection conn = Otworz())
            using (SqlCommand cmd = new SqlCommand(sql, conn))
                cmd.ExecuteNonQuery();
        }

        public void Dispose()
        {
            serwer.Stop();
        }
    }

    /// <summary>
    /// The name must match the [Collection("Baza")] attribute on each test class that shares this
    /// fixture.
    /// </summary>
    [CollectionDefinition("Baza")]
    public class BazaKolekcja : ICollectionFixture<BazaFixture> { }
}
