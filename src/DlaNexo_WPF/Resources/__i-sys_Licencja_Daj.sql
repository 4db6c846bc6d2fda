CREATE PROCEDURE [dbo].[__i-sys_Licencja_Daj]
    @Licencja VARCHAR(4000) OUTPUT,
    @Program NVARCHAR(255),
    @Wersja NVARCHAR(50)
AS
SELECT TOP 1 @Licencja = Licencja FROM [dbo].[__i-sys_Licencje] WHERE Program=@Program AND Wersja=@Wersja ORDER BY id_licencji DESC
