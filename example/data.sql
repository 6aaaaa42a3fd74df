-- The example's data, run by the SQL Server stand-in after src/schema.sql.
CREATE TABLE ex_users (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(50) NOT NULL,
    password nvarchar(50) NOT NULL,
    isadmin bit NOT NULL,
    typename nvarchar(20) NULL,
    actions nvarchar(200) NULL
)
GO
-- Passwords (MD5): admin / admin123, clerk / clerk123. The clerk may use action 100.
INSERT INTO ex_users (name, password, isadmin, typename, actions) VALUES ('admin', '0192023a7bbd73250516f069df18b500', 1, '管理员', '')
INSERT INTO ex_users (name, password, isadmin, typename, actions) VALUES ('clerk', 'ad4ac7fa40b0af2bae7374c57173f26c', 0, '职员', '100')
GO
INSERT INTO sm_sysinfo (xm, sm) VALUES ('systemname', 'Frame 示例')
INSERT INTO sm_sysinfo (xm, sm) VALUES ('webpath', '/')
INSERT INTO sm_sysinfo (xm, sm) VALUES ('Enabletrace', 'Off')
GO
CREATE TABLE ex_kinds (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(50) NOT NULL
)
GO
CREATE TABLE ex_goods (
    id int NOT NULL PRIMARY KEY,
    name nvarchar(50) NOT NULL,
    kind int NULL,
    price decimal(10,2) NULL,
    qty int NULL,
    active bit NULL
)
GO
-- The counter row that the input page takes new goods ids from.
CREATE TABLE ex_maxid (
    xm nvarchar(50) NOT NULL PRIMARY KEY,
    maxid int NOT NULL
)
GO
INSERT INTO ex_kinds (name) VALUES ('食品')
INSERT INTO ex_kinds (name) VALUES ('文具')
INSERT INTO ex_goods (id, name, kind, price, qty, active) VALUES (1, '苹果', 1, 5.50, 100, 1)
INSERT INTO ex_goods (id, name, kind, price, qty, active) VALUES (2, '铅笔', 2, 1.20, 0, 1)
INSERT INTO ex_goods (id, name, kind, price, qty, active) VALUES (3, '面包', 1, 8.00, 20, 0)
INSERT INTO ex_maxid (xm, maxid) VALUES ('ex_goods', 3)
GO
CREATE TABLE ex_suppliers (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(50) NOT NULL,
    phone nvarchar(20) NULL,
    credit decimal(10,2) NOT NULL,
    active bit NOT NULL,
    since datetime NULL
)
GO
INSERT INTO ex_suppliers (name, phone, credit, active) VALUES ('华联超市', '010-1111', 5000.00, 1)
INSERT INTO ex_suppliers (name, phone, credit, active) VALUES ('文具批发', '010-2222', 800.00, 1)
INSERT INTO ex_suppliers (name, phone, credit, active) VALUES ('旧供应商', '010-3333', 0, 0)
GO
