-- Database of MvePublicService: the tables, then one stored procedure per procedure the service
-- calls. Batches are separated by GO lines. The procedure bodies use plain statements that both
-- SQL Server and SQLite run, so the SQL Server stand-in in stubs/SqlServer can serve this file.

CREATE TABLE Users (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    Name VARCHAR(32) NOT NULL,
    Password VARCHAR(13) NOT NULL
)
GO
CREATE TABLE Clips (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    Title VARCHAR(256) NOT NULL,
    Author VARCHAR(256) NOT NULL,
    TotalTime INTEGER NOT NULL,
    OnAirDate DATETIME NOT NULL,
    Url VARCHAR(1024) NOT NULL
)
GO
CREATE TABLE Segments (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    ClipId INTEGER NOT NULL REFERENCES Clips (Id),
    Title VARCHAR(256) NOT NULL,
    Description VARCHAR(1024) NOT NULL,
    StartTime INTEGER NOT NULL,
    EndTime INTEGER NOT NULL,
    AccessCount INTEGER NOT NULL DEFAULT 0,
    ThumbUrl VARCHAR(1024) NOT NULL
)
GO
CREATE TABLE Keywords (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    SegmentId INTEGER NOT NULL REFERENCES Segments (Id),
    UserId INTEGER NULL REFERENCES Users (Id),
    Keyword VARCHAR(64) NOT NULL
)
GO
CREATE TABLE IdeaBasketKeywords (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    UserId INTEGER NOT NULL REFERENCES Users (Id),
    Keyword VARCHAR(64) NOT NULL
)
GO
CREATE TABLE Bookmarks (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    UserId INTEGER NOT NULL REFERENCES Users (Id),
    SegmentId INTEGER NOT NULL REFERENCES Segments (Id)
)
GO
CREATE TABLE Relations (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    Segment1Id INTEGER NOT NULL REFERENCES Segments (Id),
    Segment2Id INTEGER NOT NULL REFERENCES Segments (Id),
    Relation TINYINT NOT NULL
)
GO
CREATE TABLE Maps (
    Id INTEGER IDENTITY(1,1) PRIMARY KEY,
    UserId INTEGER NOT NULL REFERENCES Users (Id),
    Map TEXT NOT NULL,
    InsertDate DATETIME NOT NULL
)
GO

CREATE PROCEDURE VerifyUserCredentials @name VARCHAR(32), @password VARCHAR(13), @databaseId INT OUTPUT
AS
BEGIN
    SELECT @databaseId = Id FROM Users WHERE Name = @name AND Password = @password;
    IF @databaseId IS NULL RETURN 1;
    RETURN 0;
END
GO

CREATE PROCEDURE GetClip @clipId INT
AS
BEGIN
    SELECT Id, Title, Author, TotalTime, OnAirDate, Url FROM Clips WHERE Id = @clipId;
END
GO

CREATE PROCEDURE GetSegmentById @segmentId INT
AS
BEGIN
    SELECT s.Id, s.ClipId, s.Title, s.Description, s.StartTime, s.EndTime, s.AccessCount, s.ThumbUrl, c.OnAirDate
    FROM Segments s JOIN Clips c ON c.Id = s.ClipId
    WHERE s.Id = @segmentId;
END
GO

CREATE PROCEDURE GetSegmentsByClipId @clipId INT
AS
BEGIN
    SELECT s.Id, s.ClipId, s.Title, s.Description, s.StartTime, s.EndTime, s.AccessCount, s.ThumbUrl, c.OnAirDate
    FROM Segments s JOIN Clips c ON c.Id = s.ClipId
    WHERE s.ClipId = @clipId
    ORDER BY s.StartTime, s.Id;
END
GO

-- Segments with a keyword containing the text, among keywords no user added and the user's own,
-- in case-insensitive order of their titles.
CREATE PROCEDURE GetSegmentIdsByKeyword @keyword VARCHAR(64), @userId INT
AS
BEGIN
    SELECT s.Id FROM Segments s
    WHERE EXISTS (SELECT k.Id FROM Keywords k
                  WHERE k.SegmentId = s.Id
                    AND k.Keyword LIKE CONCAT('%', @keyword, '%')
                    AND (k.UserId IS NULL OR k.UserId = @userId))
    ORDER BY LOWER(s.Title), s.Id;
END
GO

CREATE PROCEDURE GetKeywordById @keywordId INT
AS
BEGIN
    SELECT k.Id, s.ClipId, k.SegmentId, k.UserId, k.Keyword
    FROM Keywords k JOIN Segments s ON s.Id = k.SegmentId
    WHERE k.Id = @keywordId;
END
GO

CREATE PROCEDURE GetAllKeywordsForSegment @SegmentId INT
AS
BEGIN
    SELECT k.Id, s.ClipId, k.SegmentId, k.UserId, k.Keyword
    FROM Keywords k JOIN Segments s ON s.Id = k.SegmentId
    WHERE k.SegmentId = @SegmentId
    ORDER BY k.Id;
END
GO

CREATE PROCEDURE GetKeywordsByUserId @userId INT
AS
BEGIN
    SELECT k.Id, s.ClipId, k.SegmentId, k.UserId, k.Keyword
    FROM Keywords k JOIN Segments s ON s.Id = k.SegmentId
    WHERE k.UserId = @userId
    ORDER BY k.Id;
END
GO

CREATE PROCEDURE AddSegmentKeyword @userId INT, @segmentId INT, @keyword VARCHAR(64)
AS
BEGIN
    IF NOT EXISTS (SELECT Id FROM Segments WHERE Id = @segmentId) RETURN 1;
    INSERT INTO Keywords (SegmentId, UserId, Keyword) VALUES (@segmentId, @userId, @keyword);
    RETURN 0;
END
GO

-- Only a keyword the user added can be deleted.
CREATE PROCEDURE DeleteSegmentKeyword @userId INT, @keywordId INT
AS
BEGIN
    DELETE FROM Keywords WHERE Id = @keywordId AND UserId = @userId;
    IF @@ROWCOUNT = 0 RETURN 1;
    RETURN 0;
END
GO

CREATE PROCEDURE AddIdeaBasketKeyword @userId INT, @keyword VARCHAR(64)
AS
BEGIN
    IF EXISTS (SELECT Id FROM IdeaBasketKeywords WHERE UserId = @userId AND Keyword = @keyword) RETURN 1;
    INSERT INTO IdeaBasketKeywords (UserId, Keyword) VALUES (@userId, @keyword);
    RETURN 0;
END
GO

CREATE PROCEDURE DeleteIdeaBasketKeyword @userId INT, @keyword TEXT
AS
BEGIN
    DELETE FROM IdeaBasketKeywords WHERE UserId = @userId AND Keyword = CAST(@keyword AS VARCHAR(64));
    IF @@ROWCOUNT = 0 RETURN 1;
    RETURN 0;
END
GO

CREATE PROCEDURE GetBookmarksByUserId @userId INT
AS
BEGIN
    SELECT b.SegmentId, b.UserId, s.ClipId, b.Id
    FROM Bookmarks b JOIN Segments s ON s.Id = b.SegmentId
    WHERE b.UserId = @userId
    ORDER BY b.Id;
END
GO

CREATE PROCEDURE AddBookmarkForSegment @userId INT, @segmentId INT
AS
BEGIN
    IF NOT EXISTS (SELECT Id FROM Segments WHERE Id = @segmentId) RETURN 1;
    IF EXISTS (SELECT Id FROM Bookmarks WHERE UserId = @userId AND SegmentId = @segmentId) RETURN 2;
    INSERT INTO Bookmarks (UserId, SegmentId) VALUES (@userId, @segmentId);
    RETURN 0;
END
GO

CREATE PROCEDURE DeleteBookMarkForSegment @userId INT, @segmentId INT
AS
BEGIN
    DELETE FROM Bookmarks WHERE UserId = @userId AND SegmentId = @segmentId;
    IF @@ROWCOUNT = 0 RETURN 1;
    RETURN 0;
END
GO

CREATE PROCEDURE GetRelationById @relationId INT
AS
BEGIN
    SELECT Segment1Id, Segment2Id, Relation, Id FROM Relations WHERE Id = @relationId;
END
GO

CREATE PROCEDURE GetRelatedSegmentsBySegmentId @segmentId INT
AS
BEGIN
    SELECT Segment1Id, Segment2Id, Relation, Id FROM Relations
    WHERE Segment1Id = @segmentId OR Segment2Id = @segmentId
    ORDER BY Id;
END
GO

CREATE PROCEDURE GetRelationsBySegmentId @segmentId INT
AS
BEGIN
    SELECT Segment1Id, Segment2Id, Relation FROM Relations
    WHERE Segment1Id = @segmentId OR Segment2Id = @segmentId
    ORDER BY Id;
END
GO

CREATE PROCEDURE GetMap @userId INT
AS
BEGIN
    SELECT Map FROM Maps WHERE UserId = @userId;
END
GO

-- The new map replaces the user's earlier one.
CREATE PROCEDURE SaveMap @userId INT, @map TEXT, @insertDate DATETIME
AS
BEGIN
    DELETE FROM Maps WHERE UserId = @userId;
    INSERT INTO Maps (UserId, Map, InsertDate) VALUES (@userId, @map, @insertDate);
    RETURN 0;
END
GO
