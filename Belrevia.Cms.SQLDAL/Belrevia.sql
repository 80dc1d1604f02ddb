-- Belrevia CMS: the SQL Server database of Belrevia.Cms.SQLDAL.
-- Tables, the stored procedures that DataAccess.cs calls, and the first administrator
-- (admin / admin: UserPwd holds the upper-case MD5 hex that Login computes).

CREATE TABLE BelreviaColumn (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ColumnName nvarchar(50) NOT NULL DEFAULT ''
)
GO
CREATE TABLE BelreviaClass (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ColumnID int NOT NULL DEFAULT 0,
    ClassName nvarchar(50) NOT NULL DEFAULT ''
)
GO
CREATE TABLE BelreviaArticle (
    ID int IDENTITY(1,1) PRIMARY KEY,
    Topic nvarchar(200) NOT NULL DEFAULT '',
    Content nvarchar(max) NOT NULL DEFAULT '',
    Author nvarchar(50) NOT NULL DEFAULT '',
    AddTime datetime NOT NULL DEFAULT GETDATE(),
    ViewNum int NOT NULL DEFAULT 0,
    Poster nvarchar(50) NOT NULL DEFAULT '',
    ColumnId int NOT NULL DEFAULT 0,
    ClassId int NOT NULL DEFAULT 0,
    Classic int NOT NULL DEFAULT 0
)
GO
CREATE TABLE BelreviaRemark (
    ID int IDENTITY(1,1) PRIMARY KEY,
    ArtID int NOT NULL DEFAULT 0,
    NickName nvarchar(50) NOT NULL DEFAULT '',
    Content nvarchar(max) NOT NULL DEFAULT '',
    IpAddress nvarchar(50) NOT NULL DEFAULT '',
    AddTime datetime NOT NULL DEFAULT GETDATE()
)
GO
CREATE TABLE BelreviaLink (
    ID int IDENTITY(1,1) PRIMARY KEY,
    WebName nvarchar(100) NOT NULL DEFAULT '',
    WebLogo nvarchar(255) NOT NULL DEFAULT '',
    WebUrl nvarchar(255) NOT NULL DEFAULT ''
)
GO
CREATE TABLE BelreviaUserInfo (
    ID int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NOT NULL DEFAULT '',
    UserPwd nvarchar(50) NOT NULL DEFAULT ''
)
GO
INSERT INTO BelreviaUserInfo (UserName,UserPwd) VALUES ('admin','21232F297A57A5A743894A0E4A801FC3')
GO

-- 1 select, 2 update, 3 delete, 4 delete by id list. @strWhere carries its own WHERE or ORDER BY.
CREATE PROCEDURE OperateExec
    @SetExec int,
    @tbName nvarchar(50),
    @strFields nvarchar(1000) = '',
    @strWhere nvarchar(4000) = ''
AS
IF @SetExec = 1
    EXEC('SELECT ' + @strFields + ' FROM ' + @tbName + ' ' + @strWhere)
ELSE IF @SetExec = 2
    EXEC('UPDATE ' + @tbName + ' SET ' + @strFields + ' ' + @strWhere)
ELSE IF @SetExec = 3
    EXEC('DELETE FROM ' + @tbName + ' ' + @strWhere)
ELSE IF @SetExec = 4
    EXEC('DELETE FROM ' + @tbName + ' WHERE ' + @strFields + ' IN (' + @strWhere + ')')
GO

-- Page @page of @PageSize rows ordered by @OrderFields descending; @PageNum is the page count,
-- at least 1, and a page past the last gives the last.
CREATE PROCEDURE ShowPage
    @tbName nvarchar(50),
    @strFields nvarchar(1000),
    @OrderFields nvarchar(100),
    @strWhere nvarchar(1000) = '',
    @page int,
    @PageSize int,
    @PageNum int OUTPUT
AS
DECLARE @where nvarchar(1100), @count int, @sql nvarchar(4000)
SET @where = CASE WHEN ISNULL(@strWhere, '') = '' THEN '' ELSE ' WHERE ' + @strWhere END
SET @sql = N'SELECT @count = COUNT(*) FROM ' + @tbName + @where
EXEC sp_executesql @sql, N'@count int OUTPUT', @count OUTPUT
SET @PageNum = CASE WHEN @count = 0 THEN 1 ELSE (@count + @PageSize - 1) / @PageSize END
IF @page > @PageNum SET @page = @PageNum
IF @page < 1 SET @page = 1
EXEC('SELECT ' + @strFields + ' FROM (SELECT ' + @strFields + ', ROW_NUMBER() OVER (ORDER BY ' + @OrderFields + ' DESC, ID DESC) AS RowNo FROM ' + @tbName + @where + ') AS P WHERE RowNo > ' + CAST((@page - 1) * @PageSize AS nvarchar(10)) + ' AND RowNo <= ' + CAST(@page * @PageSize AS nvarchar(10)) + ' ORDER BY RowNo')
GO

-- 1 shows article @id, 2 counts a view and returns a row when it exists, 3 updates it.
CREATE PROCEDURE ArtExec
    @SetExec int,
    @id int,
    @topic nvarchar(200) = '',
    @time datetime = NULL,
    @content nvarchar(max) = '',
    @author nvarchar(50) = '',
    @columnid int = 0,
    @classid int = 0,
    @classic int = 0
AS
IF @SetExec = 1
    SELECT A.ClassName, B.ColumnName, C.Topic, C.Content, C.Author, C.ColumnId, C.ClassId, C.AddTime, C.ViewNum, C.Poster, C.Classic FROM BelreviaClass AS A, BelreviaColumn AS B, BelreviaArticle AS C WHERE C.ClassId = A.ID AND C.ColumnId = B.ID AND C.ID = @id
ELSE IF @SetExec = 2
BEGIN
    UPDATE BelreviaArticle SET ViewNum = ViewNum + 1 WHERE ID = @id
    SELECT ID FROM BelreviaArticle WHERE ID = @id
END
ELSE IF @SetExec = 3
    UPDATE BelreviaArticle SET Topic = @topic, AddTime = @time, Content = @content, Author = @author, ColumnId = @columnid, ClassId = @classid, Classic = @classic WHERE ID = @id
GO

CREATE PROCEDURE InsertArt
    @Topic nvarchar(200), @Time datetime, @Content nvarchar(max), @Author nvarchar(50),
    @ColumnId int, @ClassId int, @Poster nvarchar(50), @Classic int
AS
INSERT INTO BelreviaArticle (Topic,AddTime,Content,Author,ColumnId,ClassId,Poster,Classic) VALUES (@Topic,@Time,@Content,@Author,@ColumnId,@ClassId,@Poster,@Classic)
GO

CREATE PROCEDURE InsertRem
    @ArtID int, @NickName nvarchar(50), @Content nvarchar(max), @IpAddress nvarchar(50)
AS
INSERT INTO BelreviaRemark (ArtID,NickName,Content,IpAddress,AddTime) VALUES (@ArtID,@NickName,@Content,@IpAddress,GETDATE())
GO

CREATE PROCEDURE InsertClass
    @ColumnID int, @ClassName nvarchar(50)
AS
INSERT INTO BelreviaClass (ColumnID,ClassName) VALUES (@ColumnID,@ClassName)
GO

CREATE PROCEDURE InsertColumn
    @ColumnName nvarchar(50)
AS
INSERT INTO BelreviaColumn (ColumnName) VALUES (@ColumnName)
GO

CREATE PROCEDURE InsertLink
    @WebName nvarchar(100), @WebLogo nvarchar(255), @WebUrl nvarchar(255)
AS
INSERT INTO BelreviaLink (WebName,WebLogo,WebUrl) VALUES (@WebName,@WebLogo,@WebUrl)
GO
