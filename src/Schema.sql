-- The tables that the plug-in reads and writes (SQLite), with the rows a first start needs.
CREATE TABLE BasUser (ObjID INTEGER PRIMARY KEY, UserName TEXT, Password TEXT, RoleID INTEGER, DeleteFlag TEXT DEFAULT '0');
CREATE TABLE BasRole (ObjID INTEGER PRIMARY KEY, RoleName TEXT, DeleteFlag TEXT DEFAULT '0');
CREATE TABLE BasRolePurview (ObjID INTEGER PRIMARY KEY, RoleID INTEGER, PurviewID INTEGER, PurviewType TEXT);
CREATE TABLE BasDefaultPurview (ObjID INTEGER PRIMARY KEY, PurviewID INTEGER, PurviewType TEXT);
CREATE TABLE BasForm (ObjID INTEGER PRIMARY KEY, FormName TEXT, FormText TEXT, FormType TEXT, DeleteFlag TEXT DEFAULT '0');
CREATE TABLE BasFormFunction (ObjID INTEGER PRIMARY KEY, FormID INTEGER, FunctionName TEXT, FunctionText TEXT,
    FunctionType TEXT, DeleteFlag TEXT DEFAULT '0');
CREATE TABLE PptClass (ObjID INTEGER PRIMARY KEY, ClassName TEXT, UseFlag TEXT);
CREATE TABLE PptShift (ObjID INTEGER PRIMARY KEY, ShiftName TEXT, UseFlag TEXT);
CREATE TABLE BasMaterial (ObjID INTEGER PRIMARY KEY, MaterialCode TEXT, MajorTypeID INTEGER, MinorTypeID INTEGER,
    RubCode TEXT, MaterialName TEXT, StaticClass TEXT, IsEqualMaterial TEXT, IsPutJar TEXT, ERPCode TEXT, Remark TEXT,
    DeleteFlag TEXT DEFAULT '0');
CREATE TABLE PmtRecipeWeight (ObjID INTEGER PRIMARY KEY, RecipeEquipCode TEXT, MaterialCode TEXT, MaterialName TEXT, SetWeight REAL);
CREATE TABLE PptVariable (Seq INTEGER PRIMARY KEY, VariableName TEXT);
CREATE TABLE PptRunningData (ObjID INTEGER PRIMARY KEY, RecordTime TEXT, Data TEXT);

INSERT INTO BasRole (ObjID, RoleName) VALUES (1, '系统管理员');
INSERT INTO BasUser (UserName, Password, RoleID) VALUES ('admin', 'admin', 1);
INSERT INTO BasForm (ObjID, FormName, FormText, FormType) VALUES (1, 'FrmMain', '主窗口', 'M');
INSERT INTO BasFormFunction (ObjID, FormID, FunctionName, FunctionText, FunctionType) VALUES
    (1, 1, 'btnTest', '业务测试', 'B'), (2, 1, 'btnCalculator', '计算器', 'B');
INSERT INTO BasRolePurview (RoleID, PurviewID, PurviewType) VALUES (1, 1, 'B'), (1, 2, 'B');

-- Parameter tables, which the server's copy hands on to the local one.
INSERT INTO PptClass (ObjID, ClassName, UseFlag) VALUES (1, '甲班', '1'), (2, '乙班', '1');
INSERT INTO PptShift (ObjID, ShiftName, UseFlag) VALUES (1, '早班', '1'), (2, '中班', '1'), (3, '夜班', '1');
INSERT INTO BasMaterial (MaterialCode, MajorTypeID, MinorTypeID, MaterialName) VALUES
    ('M001', 1, 1, '天然橡胶'), ('M002', 1, 2, '炭黑'), ('M003', 2, 1, '硫磺');
INSERT INTO PmtRecipeWeight (RecipeEquipCode, MaterialCode, MaterialName, SetWeight) VALUES
    ('01', 'M001', '天然橡胶', 50), ('01', 'M002', '炭黑', 20), ('02', 'M003', '硫磺', 1);
