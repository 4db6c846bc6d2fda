CREATE TABLE [dbo].[__i-sys_Parametry] (
    [id] INT IDENTITY(1,1) PRIMARY KEY,
    [Nazwa] NVARCHAR(255) NOT NULL,
    [Wartosc] NVARCHAR(MAX) NULL
)
