-- Schema of the shared EllaLio database (SQL Server Compact). One statement per ';'.
CREATE TABLE [CONFIG] ([Key] nvarchar(255) NOT NULL PRIMARY KEY, [Value] ntext NULL);
CREATE TABLE [UA_Intercept] ([UserAgent] nvarchar(4000) NULL, [Plugins] nvarchar(4000) NULL, [IsRestore] bit NULL, [IsManual] bit NULL, [IsManualUA] bit NULL, [BrowserFor] nvarchar(50) NULL);
CREATE TABLE [EllaLioEntries] ([Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [EllaLioEntryDate] datetime NOT NULL, [ParentURL] nvarchar(4000) NULL, [ChildURL] nvarchar(4000) NULL, [EllaLioEntryDateLong] nvarchar(50) NULL);
CREATE TABLE [FoundJS] ([URL] nvarchar(4000) NOT NULL);
