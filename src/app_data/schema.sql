/* Database schema and seed data of the leave and overtime site (T-SQL, batches separated by GO).
   Times in the leave and overtime tables are minutes (one 8-hour day = 480); the appform_temp_* tables hold hours x 10.
   Flags are INT so that row["x"].ToString() gives "1"/"0". */

/* ---------------------------------------------------------------- leave and overtime requests */

CREATE TABLE dbo.appform_leavelists (
    id                    INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_leavelists PRIMARY KEY,
    fromdate              DATETIME      NOT NULL,
    todate                DATETIME      NOT NULL,
    totalhour             INT           NOT NULL,
    department            NVARCHAR(100) NULL CONSTRAINT DF_al_dept DEFAULT (''),
    username              NVARCHAR(50)  NULL,
    displayname           NVARCHAR(50)  NULL,
    email                 NVARCHAR(100) NULL CONSTRAINT DF_al_email DEFAULT (''),
    staffcode             NVARCHAR(50)  NULL,
    app_annulleave        INT NOT NULL CONSTRAINT DF_al_f1  DEFAULT 0,
    app_sickleave         INT NOT NULL CONSTRAINT DF_al_f2  DEFAULT 0,
    app_workingoffleave   INT NOT NULL CONSTRAINT DF_al_f3  DEFAULT 0,
    app_workinjuryleave   INT NOT NULL CONSTRAINT DF_al_f4  DEFAULT 0,
    app_casualleave       INT NOT NULL CONSTRAINT DF_al_f5  DEFAULT 0,
    app_funeralleave      INT NOT NULL CONSTRAINT DF_al_f6  DEFAULT 0,
    app_childbearingleave INT NOT NULL CONSTRAINT DF_al_f7  DEFAULT 0,
    app_pleaveleave       INT NOT NULL CONSTRAINT DF_al_f8  DEFAULT 0,
    app_marriageleave     INT NOT NULL CONSTRAINT DF_al_f9  DEFAULT 0,
    app_travelleave       INT NOT NULL CONSTRAINT DF_al_f10 DEFAULT 0,
    app_other             INT NOT NULL CONSTRAINT DF_al_f11 DEFAULT 0,
    other                 NVARCHAR(500) NULL,
    apptext               NVARCHAR(50)  NULL CONSTRAINT DF_al_apptext DEFAULT (''),
    process               INT           NOT NULL CONSTRAINT DF_al_process DEFAULT 1,
    reason                NVARCHAR(MAX) NULL CONSTRAINT DF_al_reason DEFAULT (''),
    appuid                INT           NULL,
    appusername           NVARCHAR(50)  NULL,
    appemail              NVARCHAR(100) NULL CONSTRAINT DF_al_appemail DEFAULT (''),
    appstaffcode          NVARCHAR(50)  NULL,
    attach                NVARCHAR(MAX) NULL,
    cnleavetype           NVARCHAR(50)  NULL,
    enleavetype           NVARCHAR(100) NULL,
    createdate            DATETIME      NOT NULL CONSTRAINT DF_al_createdate DEFAULT GETDATE(),
    auditstatus           INT           NOT NULL CONSTRAINT DF_al_auditstatus DEFAULT 0
)
GO

CREATE TABLE dbo.appform_overtimelists (
    id            INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_overtimelists PRIMARY KEY,
    department    NVARCHAR(100) NULL CONSTRAINT DF_ot_dept DEFAULT (''),
    username      NVARCHAR(50)  NULL,
    displayname   NVARCHAR(50)  NULL,
    email         NVARCHAR(100) NULL CONSTRAINT DF_ot_email DEFAULT (''),
    staffcode     NVARCHAR(50)  NULL,
    fromdate      DATETIME      NOT NULL,
    todate        DATETIME      NOT NULL,
    totalhour     INT           NOT NULL,
    reason        NVARCHAR(MAX) NULL CONSTRAINT DF_ot_reason DEFAULT (''),
    process       INT           NOT NULL CONSTRAINT DF_ot_process DEFAULT 1,
    appuid        INT           NULL,
    appusername   NVARCHAR(50)  NULL,
    appemail      NVARCHAR(100) NULL CONSTRAINT DF_ot_appemail DEFAULT (''),
    appstaffcode  NVARCHAR(50)  NULL,
    overtimetype  NVARCHAR(50)  NULL,
    paytype       NVARCHAR(50)  NULL,
    createdate    DATETIME      NOT NULL CONSTRAINT DF_ot_createdate DEFAULT GETDATE(),
    auditstatus   INT           NOT NULL CONSTRAINT DF_ot_auditstatus DEFAULT 0
)
GO

/* Approval trail: a row with toid=<uid> and isprocess=0 waits for that user. */
CREATE TABLE dbo.appform_log (
    id          INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_log PRIMARY KEY,
    appid       INT           NULL,
    apptype     NVARCHAR(20)  NULL,
    toid        INT           NULL,
    isprocess   INT           NOT NULL CONSTRAINT DF_log_isprocess DEFAULT 0,
    contents    NVARCHAR(MAX) NULL,
    createdate  DATETIME      NOT NULL CONSTRAINT DF_log_createdate DEFAULT GETDATE(),
    username    NVARCHAR(50)  NULL,
    title       NVARCHAR(50)  NULL,
    fromid      INT           NULL
)
GO

CREATE TABLE dbo.appform_leavetypes (
    id          INT           NOT NULL CONSTRAINT PK_appform_leavetypes PRIMARY KEY CLUSTERED,
    cnname      NVARCHAR(50)  NOT NULL,
    enname      NVARCHAR(100) NULL,
    cntip       NVARCHAR(500) NULL,
    entip       NVARCHAR(500) NULL,
    needattach  INT           NOT NULL CONSTRAINT DF_lt_needattach DEFAULT 0,
    issystem    INT           NOT NULL CONSTRAINT DF_lt_issystem DEFAULT 1,
    orderid     INT           NOT NULL CONSTRAINT DF_lt_orderid DEFAULT 0
)
GO

CREATE TABLE dbo.appform_workflow (
    id          INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_workflow PRIMARY KEY,
    low         DECIMAL(10,2) NOT NULL,
    high        DECIMAL(10,2) NOT NULL,
    workflow    NVARCHAR(500) NOT NULL,
    description NVARCHAR(500) NULL,
    orderrole   NVARCHAR(50)  NULL,
    types       NVARCHAR(20)  NOT NULL,
    isforce     INT           NOT NULL CONSTRAINT DF_wf_isforce DEFAULT 0
)
GO

/* Shift times are 'HH:mm' text, as the time drop-down lists hold them. */
CREATE TABLE dbo.appform_workcalendar (
    id         INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_workcalendar PRIMARY KEY,
    calname    NVARCHAR(100) NULL,
    dtfrom1    NVARCHAR(10)  NOT NULL,
    dtto1      NVARCHAR(10)  NOT NULL,
    dtfrom2    NVARCHAR(10)  NOT NULL,
    dtto2      NVARCHAR(10)  NOT NULL,
    isdefault  INT           NOT NULL CONSTRAINT DF_wc_isdefault DEFAULT 0
)
GO

/* Special days of a calendar: isworkday 1 = extra working day, 0 = holiday. */
CREATE TABLE dbo.appform_sday (
    id         INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_sday PRIMARY KEY,
    sdate      DATE NOT NULL,
    isworkday  INT  NOT NULL,
    calid      INT  NOT NULL
)
GO

/* Staging of the Excel batch imports, keyed by a GUID string. */
CREATE TABLE dbo.appform_temp_leave (
    id         INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_temp_leave PRIMARY KEY,
    username   NVARCHAR(50)  NULL,
    staffcode  NVARCHAR(50)  NULL,
    begintime  DATETIME      NULL,
    endtime    DATETIME      NULL,
    totalhour  INT           NULL,
    reason     NVARCHAR(MAX) NULL,
    guid       NVARCHAR(50)  NOT NULL,
    leavetype  NVARCHAR(50)  NULL,
    cdate      DATETIME      NOT NULL CONSTRAINT DF_tl_cdate DEFAULT GETDATE()
)
GO

CREATE TABLE dbo.appform_temp_overtime (
    id           INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_appform_temp_overtime PRIMARY KEY,
    username     NVARCHAR(50)  NULL,
    staffcode    NVARCHAR(50)  NULL,
    begintime    DATETIME      NULL,
    endtime      DATETIME      NULL,
    totalhour    INT           NULL,
    reason       NVARCHAR(MAX) NULL,
    guid         NVARCHAR(50)  NOT NULL,
    overtimetype NVARCHAR(50)  NULL,
    paytype      NVARCHAR(50)  NULL,
    cdate        DATETIME      NOT NULL CONSTRAINT DF_to_cdate DEFAULT GETDATE()
)
GO

/* Who may see whose leave: no appform_view_setting row means allowdeptaccess=1. */
CREATE TABLE dbo.appform_view_setting (
    id               INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    uid              INT NOT NULL,
    allowdeptaccess  INT NOT NULL CONSTRAINT DF_vs_allow DEFAULT 1
)
GO

/* attribute 'user': name is a users_users.username; attribute 'group': name is a department. */
CREATE TABLE dbo.appform_view_secrity (
    id         INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    uid        INT NOT NULL,
    name       NVARCHAR(100) NOT NULL,
    attribute  NVARCHAR(20)  NOT NULL
)
GO

CREATE TABLE dbo.appform_title (
    id     INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    title  NVARCHAR(100) NOT NULL
)
GO

CREATE TABLE dbo.appform_members (
    id            INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    department    NVARCHAR(100) NULL,
    groupname     NVARCHAR(100) NULL,
    product       NVARCHAR(100) NULL,
    workstage     NVARCHAR(100) NULL,
    username      NVARCHAR(50)  NULL,
    staffcode     NVARCHAR(50)  NOT NULL,
    sex           NVARCHAR(10)  NULL,
    nation        NVARCHAR(50)  NULL,
    province      NVARCHAR(50)  NULL,
    city          NVARCHAR(50)  NULL,
    area          NVARCHAR(50)  NULL,
    address       NVARCHAR(200) NULL,
    tel           NVARCHAR(50)  NULL,
    busno         NVARCHAR(50)  NULL,
    busstation    NVARCHAR(100) NULL,
    profileno     NVARCHAR(50)  NULL,
    comingindate  DATETIME      NULL,
    regulardate   DATETIME      NULL,
    title         NVARCHAR(100) NULL,
    note          NVARCHAR(500) NULL
)
GO

CREATE TABLE dbo.appform_annualdays (
    id               INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    displayname      NVARCHAR(50) NULL,
    staffcode        NVARCHAR(50) NOT NULL,
    year             INT NOT NULL,
    annualtotalhour  INT NULL
)
GO

/* Yearly entitlement per employee, in minutes. */
CREATE TABLE dbo.leave_data (
    id           INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    username     NVARCHAR(50) NOT NULL,
    staffcode    NVARCHAR(50) NOT NULL,
    year         INT NOT NULL,
    annualhours  INT NOT NULL CONSTRAINT DF_ld_annual DEFAULT 0,
    sickhours    INT NOT NULL CONSTRAINT DF_ld_sick DEFAULT 0
)
GO

CREATE TABLE dbo.leave_annualleave (
    id         INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    deptname   NVARCHAR(100) NULL,
    groupname  NVARCHAR(100) NULL,
    username   NVARCHAR(50)  NULL,
    sex        NVARCHAR(10)  NULL,
    staffcode  NVARCHAR(50)  NULL,
    totalhour  NVARCHAR(50)  NULL,
    note       NVARCHAR(500) NULL
)
GO

/* ---------------------------------------------------------------- users */

/* password: BitConverter.ToString(MD5(UTF-16LE text)), e.g. 'CE-0B-FD-15-05-9B-68-D6-76-88-88-4D-7A-3D-3E-8C' for 123456. */
CREATE TABLE dbo.users_users (
    uid          INT IDENTITY(1,1) NOT NULL CONSTRAINT PK_users_users PRIMARY KEY,
    username     NVARCHAR(50)  NOT NULL,
    password     NVARCHAR(50)  NULL,
    displayname  NVARCHAR(50)  NULL,
    staffcode    NVARCHAR(50)  NULL,
    tel          NVARCHAR(50)  NULL,
    fax          NVARCHAR(50)  NULL,
    email        NVARCHAR(100) NULL,
    title        NVARCHAR(100) NULL,
    department   NVARCHAR(100) NULL,
    mobile       NVARCHAR(50)  NULL,
    sex          NVARCHAR(10)  NULL,
    company      NVARCHAR(100) NULL,
    intro        NVARCHAR(MAX) NULL,
    office       NVARCHAR(100) NULL,
    avtor        NVARCHAR(255) NULL,
    issec        INT NULL CONSTRAINT DF_uu_issec DEFAULT 0,
    ismgr        INT NULL CONSTRAINT DF_uu_ismgr DEFAULT 0,
    isstaff      INT NULL CONSTRAINT DF_uu_isstaff DEFAULT 1,
    pinyin       NVARCHAR(50)  NULL,
    calid        INT           NULL,
    loginname    NVARCHAR(50)  NULL CONSTRAINT DF_uu_loginname DEFAULT (N'')
)
GO

/* Role membership by role name. */
CREATE TABLE dbo.users_usersinroles (
    id        INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    uid       INT NOT NULL,
    rolename  NVARCHAR(50) NOT NULL
)
GO

CREATE TABLE dbo.users_roles (
    roleid    INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    rolename  NVARCHAR(50) NOT NULL,
    roletype  NVARCHAR(50) NULL,
    issystem  INT NOT NULL CONSTRAINT DF_ur_issystem DEFAULT 0
)
GO

/* catname equals users_users.department. */
CREATE TABLE dbo.users_dept (
    id        INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    catname   NVARCHAR(100) NOT NULL,
    orderid   INT NOT NULL CONSTRAINT DF_ud_orderid DEFAULT 0,
    parentid  INT NOT NULL CONSTRAINT DF_ud_parentid DEFAULT 0
)
GO

/* Password-reset codes. */
CREATE TABLE dbo.users_getpwd (
    id          INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    uid         INT NOT NULL,
    display     INT NOT NULL,
    createdate  DATETIME NOT NULL CONSTRAINT DF_gp_createdate DEFAULT GETDATE()
)
GO

/* ---------------------------------------------------------------- views */

/* Requests that count: not cancelled (process 1, 3, 5) and not denied. */
CREATE VIEW dbo.v_leavelists AS
    SELECT * FROM dbo.appform_leavelists
    WHERE process IN (1,3,5) AND auditstatus IN (0,1)
GO

CREATE VIEW dbo.v_overtimelists AS
    SELECT * FROM dbo.appform_overtimelists
    WHERE process IN (1,3,5) AND auditstatus IN (0,1)
GO

/* Both singular names are used by the program for the overtime list. */
CREATE VIEW dbo.v_overtimelist AS SELECT * FROM dbo.v_overtimelists
GO

CREATE VIEW dbo.appform_overtimelist AS SELECT * FROM dbo.appform_overtimelists
GO

/* Approved leave for the Excel report; AppText is the leave type id as text. */
CREATE VIEW dbo.v_excel_leave AS
    SELECT id, staffcode, username, displayname, department, fromdate, todate, totalhour, apptext AS AppText
    FROM dbo.appform_leavelists
    WHERE process IN (1,3,5) AND auditstatus = 1
GO

CREATE VIEW dbo.v_excel_overtime AS
    SELECT id, staffcode, username, displayname, department, fromdate, todate, totalhour, overtimetype, paytype
    FROM dbo.appform_overtimelists
    WHERE process IN (1,3,5) AND auditstatus = 1
GO

/* Both kinds of request, for the admin list. */
CREATE VIEW dbo.v_applist AS
    SELECT id, N'leave' AS apptype, staffcode, username, displayname, department,
           fromdate AS starts, todate AS ends, totalhour, cnleavetype AS types, process, auditstatus, createdate
    FROM dbo.appform_leavelists
    UNION ALL
    SELECT id, N'overtime', staffcode, username, displayname, department,
           fromdate, todate, totalhour, overtimetype, process, auditstatus, createdate
    FROM dbo.appform_overtimelists
GO

CREATE VIEW dbo.v_members AS
    SELECT uid, username, displayname, staffcode, department, email, title FROM dbo.users_users
GO

/* ---------------------------------------------------------------- functions */

/* Minutes of leave of one type (1..11) taken by a person in a year. */
CREATE FUNCTION dbo.GetLeaveHoursByTypeId(@username NVARCHAR(50), @staffcode NVARCHAR(50), @typeid INT, @year INT)
RETURNS INT AS
BEGIN
    DECLARE @m INT
    SELECT @m = SUM(totalhour) FROM dbo.appform_leavelists
     WHERE username = @username AND staffcode = @staffcode AND YEAR(fromdate) = @year
       AND process IN (1,3,5) AND auditstatus <> -1
       AND 1 = CASE @typeid WHEN 1 THEN app_annulleave WHEN 2 THEN app_sickleave WHEN 3 THEN app_workingoffleave
                            WHEN 4 THEN app_workinjuryleave WHEN 5 THEN app_casualleave WHEN 6 THEN app_funeralleave
                            WHEN 7 THEN app_childbearingleave WHEN 8 THEN app_pleaveleave WHEN 9 THEN app_marriageleave
                            WHEN 10 THEN app_travelleave WHEN 11 THEN app_other END
    RETURN ISNULL(@m, 0)
END
GO

/* Minutes of approved overtime of a person in a year. */
CREATE FUNCTION dbo.GetOvertimeHoursByStaffID(@staffcode NVARCHAR(50), @year INT)
RETURNS INT AS
BEGIN
    RETURN ISNULL((SELECT SUM(totalhour) FROM dbo.appform_overtimelists
                   WHERE staffcode = @staffcode AND YEAR(fromdate) = @year
                     AND process IN (1,3,5) AND auditstatus = 1), 0)
END
GO

/* Name of the leave type whose id is apptext; lang 0 Chinese, otherwise English. */
CREATE FUNCTION dbo.GetLeaveText(@apptext NVARCHAR(50), @lang INT)
RETURNS NVARCHAR(100) AS
BEGIN
    RETURN (SELECT CASE WHEN @lang = 0 THEN cnname ELSE enname END
            FROM dbo.appform_leavetypes
            WHERE CAST(id AS NVARCHAR(10)) = LTRIM(RTRIM(@apptext)))
END
GO

/* ---------------------------------------------------------------- seed */

/* The order is fixed: id n is the n-th app_* flag of appform_leavelists. */
INSERT INTO dbo.appform_leavetypes (id, cnname, enname, cntip, entip, needattach, issystem, orderid) VALUES
 (1,  N'年休假', N'Annual Leave',      N'年休假按剩余天数申请', N'Annual leave within the remaining days', 0, 1, 1),
 (2,  N'病假',   N'Sick Leave',        N'病假请上传病历',       N'Please attach the medical certificate', 1, 1, 2),
 (3,  N'调休',   N'Working days off',  N'调休按剩余加班时间申请', N'Time off within the overtime balance', 0, 1, 3),
 (4,  N'工伤假', N'Work Injury Leave', N'工伤假请上传证明',     N'Please attach the certificate', 1, 1, 4),
 (5,  N'事假',   N'Casual Leave',      N'',                     N'', 0, 1, 5),
 (6,  N'丧假',   N'Funeral Leave',     N'',                     N'', 0, 1, 6),
 (7,  N'产假',   N'Maternity Leave',   N'产假请上传证明',       N'Please attach the certificate', 1, 1, 7),
 (8,  N'陪产假', N'Paternity Leave',   N'',                     N'', 0, 1, 8),
 (9,  N'婚假',   N'Marriage Leave',    N'婚假请上传结婚证',     N'Please attach the marriage certificate', 1, 1, 9),
 (10, N'路程假', N'Travel Leave',      N'',                     N'', 0, 1, 10),
 (11, N'其他',   N'Other',             N'',                     N'', 0, 1, 11)
GO

INSERT INTO dbo.users_roles (rolename, issystem) VALUES
 (N'administrators', 1),
 (N'staff', 0),
 (N'worker', 0),
 (N'supervisor', 0),
 (N'manager', 0),
 (N'hr operator', 0),
 (N'hr manager', 0),
 (N'general manager', 0),
 (N'audit', 0),
 (N'poweruser', 0),
 (N'powerusers', 0)
GO

INSERT INTO dbo.users_users (username, password, displayname, staffcode, email, department)
VALUES (N'admin', N'CE-0B-FD-15-05-9B-68-D6-76-88-88-4D-7A-3D-3E-8C', N'管理员', N'0001', N'admin@example.com', N'行政部')
INSERT INTO dbo.users_usersinroles (uid, rolename) VALUES (SCOPE_IDENTITY(), N'administrators')
GO

INSERT INTO dbo.users_dept (catname, orderid) SELECT DISTINCT department, 1 FROM dbo.users_users WHERE department <> ''
GO

INSERT INTO dbo.appform_workcalendar (calname, dtfrom1, dtto1, dtfrom2, dtto2, isdefault)
VALUES (N'默认', N'08:00', N'12:00', N'13:00', N'17:00', 1)
GO
