CREATE TABLE [dbo].[__i-sys_Licencje] (
    [id_licencji] INT IDENTITY(1,1) PRIMARY KEY,
    [Program] NVARCHAR(255) NOT NULL,
    [Wersja] NVARCHAR(50) NOT NULL,
    [NrLicencji] NVARCHAR(255) NULL,
    [Licencja] NVARCHAR(MAX) NULL,
    [Uzytkownicy] NVARCHAR(MAX) NULL,
    [CzyDemo] BIT NOT NULL,
    [DataWaznosci] DATETIME NOT NULL,
    [DataGenerowania] DATETIME NULL,
    [IleStanowisk] INT NOT NULL,
    [ver] INT NOT NULL,
    [Dystrybutor] NVARCHAR(255) NULL
)
