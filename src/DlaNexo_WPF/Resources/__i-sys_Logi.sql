CREATE TABLE [dbo].[__i-sys_Logi] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [Data] DATETIME NULL,
    [Opis] NVARCHAR(MAX) NULL
)
