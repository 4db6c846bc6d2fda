CREATE PROCEDURE [dbo].[__i-sys_Licencja_Zmien]
    @Program NVARCHAR(255),
    @Wersja NVARCHAR(50),
    @CzyDemo BIT,
    @Licencja NVARCHAR(MAX),
    @NrLicencji NVARCHAR(255),
    @DataWaznosci DATETIME,
    @DataGenerowania DATETIME = NULL,
    @IleStanowisk INT,
    @Uzytkownicy NVARCHAR(MAX) = NULL,
    @Dystrybutor NVARCHAR(255),
    @ver INT
AS
INSERT INTO [dbo].[__i-sys_Licencje] (Program, Wersja, NrLicencji, Licencja, Uzytkownicy, CzyDemo, DataWaznosci, DataGenerowania, IleStanowisk, ver, Dystrybutor)
SELECT @Program, @Wersja, @NrLicencji, @Licencja,
    COALESCE(@Uzytkownicy, (SELECT TOP 1 Uzytkownicy FROM [dbo].[__i-sys_Licencje] WHERE Program=@Program AND Wersja=@Wersja ORDER BY id_licencji DESC)),
    @CzyDemo, @DataWaznosci, @DataGenerowania, @IleStanowisk, @ver, @Dystrybutor
