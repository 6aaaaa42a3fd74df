-- Tables and procedures the tests work on, run by the SQL Server stand-in after src/schema.sql.
CREATE TABLE t_goods (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(50) NOT NULL,
    price decimal(10,2) NULL,
    qty int NULL,
    made datetime NULL,
    active bit NULL
)
GO
CREATE TABLE t_maxid (
    xm nvarchar(50) NOT NULL PRIMARY KEY,
    maxid int NOT NULL
)
GO
CREATE PROCEDURE p_goods_add @name nvarchar(50), @price decimal(10,2)
AS
BEGIN
    INSERT INTO t_goods (name, price) VALUES (@name, @price)
END
GO
CREATE PROCEDURE p_goods_named @name nvarchar(50)
AS
    SELECT id, name, price FROM t_goods WHERE name = @name ORDER BY id
GO
CREATE PROCEDURE p_goods_count
AS
    SELECT COUNT(*) FROM t_goods
GO
