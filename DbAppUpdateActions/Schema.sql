CREATE TABLE DBVersion (Version nvarchar(50) NOT NULL)
GO
INSERT INTO DBVersion (Version) VALUES ('0.0.0.0')
GO
CREATE TABLE ClientUpdates (FileName nvarchar(260) NOT NULL PRIMARY KEY, FileContent image NULL)
GO
