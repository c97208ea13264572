-- Schema of the shared EllaLio database (SQL Server Compact). One statement per ';'.
CREATE TABLE [CONFIG] ([Key] nvarchar(255) NOT NULL PRIMARY KEY, [Value] ntext NULL);
CREATE TABLE [UA_Intercept] ([UserAgent] nvarchar(4000) NULL, [Plugins] nvarchar(4000) NULL, [IsRestore] bit NULL, [IsManual] bit NULL, [IsManualUA] bit NULL, [BrowserFor] nvarchar(50) NULL);
CREATE TABLE [EllaLioEntries] ([Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [EllaLioEntryDate] datetime NOT NULL, [ParentURL] nvarchar(4000) NULL, [ChildURL] nvarchar(4000) NULL, [EllaLioEntryDateLong] nvarchar(50) NULL, [TrackingScore] int NULL, [TrackingCategory] nvarchar(100) NULL, [IsBlocked] bit NULL DEFAULT 0, [AvatarId] int NOT NULL DEFAULT -1, [AvatarName] nvarchar(100) NOT NULL DEFAULT '-999');
CREATE TABLE [FoundJS] ([URL] nvarchar(4000) NOT NULL);
-- PrivacyCore's history of tracking ID (fingerprint) changes (the tracking attempts are the filter's EllaLioEntries rows). Epoch = seconds since 1970 UTC.
CREATE TABLE [ObfuscationHistory] ([Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [Browser] nvarchar(50) NULL, [TrackingID] nvarchar(255) NULL, [TrackerCount] int NOT NULL DEFAULT 0, [Epoch] float NOT NULL);
-- Dark web scan: each scanned e-mail with its breach count and the scan result as JSON, and each change of the monitored e-mail's verification status.
CREATE TABLE [DWSScannedEmails] ([Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [Email] nvarchar(255) NOT NULL, [BreachCount] int NOT NULL, [Epoch] float NOT NULL, [Json] ntext NULL);
CREATE TABLE [DWSEmailMonitoring] ([Id] int IDENTITY(1,1) NOT NULL PRIMARY KEY, [Email] nvarchar(255) NOT NULL, [Status] nvarchar(50) NOT NULL, [Epoch] float NOT NULL);
