-- Frame's own tables: the settings rows that GlobalRunParms and GlobalFunctions.GetSysinfo read,
-- and the operation log that GlobalFunctions.WriteLogData writes.
CREATE TABLE sm_sysinfo (
    xm nvarchar(50) NOT NULL PRIMARY KEY,
    sm nvarchar(500) NULL
)
GO
CREATE TABLE sm_log (
    logid int IDENTITY(1,1) PRIMARY KEY,
    fsrq datetime NULL,
    czr nvarchar(50) NULL,
    czrsf nvarchar(20) NULL,
    czmk nvarchar(100) NULL,
    czfs nvarchar(20) NULL,
    sm nvarchar(500) NULL
)
GO
