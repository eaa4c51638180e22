-- Schema of a device database (Devices/<device>/Device.db3), in the form that
-- SQLiteDBHelp.CheckedSQLiteDB_Column leaves it: nothing there is missing, so it changes nothing.
-- Make a device with:  mkdir -p Devices/MyDevice && sqlite3 Devices/MyDevice/Device.db3 < Device.sql
-- Ids are Guids as text in Guid.ToString() form (lower case); Owner is the Id of the DataType that a
-- member row belongs to, ItemType the Id of the DataType it is of; Flag is a scratch mark (0 or 1).
-- The lines marked "upgrade" are what SQLiteDBHelp adds to an older file (without them, and without
-- the comma before them, this is that older schema).

CREATE TABLE Device (
    Name TEXT,
    PerAIRegCount INTEGER DEFAULT 1                  -- upgrade
);

CREATE TABLE DataType (
    Id TEXT PRIMARY KEY,
    Name TEXT,
    CurrentType INTEGER,                             -- DataType.TypeKind: 0 CArray .. 14 CFloat
    EnumIntegerWidth INTEGER,
    HexSize INTEGER,
    VStringSize INTEGER,
    BitStringWidth INTEGER,
    SmartBitWidth INTEGER,
    Flag INTEGER DEFAULT 0                           -- upgrade
);

CREATE TABLE DataItem (
    Id TEXT PRIMARY KEY,
    Name TEXT,
    ItemType TEXT,
    ReadAccessLevel INTEGER,
    WriteAccessLevel INTEGER,
    DefaultValue TEXT,
    Category TEXT,
    Description TEXT,
    Catalog INTEGER,
    DataOrder INTEGER,
    Flag INTEGER DEFAULT 0                           -- upgrade
);

CREATE TABLE ArrayItem (
    Id TEXT PRIMARY KEY,
    ItemType TEXT,
    DataOrder INTEGER,
    Owner TEXT,
    Flag INTEGER DEFAULT 0,                          -- upgrade
    ReadAccessLevel INTEGER DEFAULT 0,               -- upgrade
    WriteAccessLevel INTEGER DEFAULT 0               -- upgrade
);

CREATE TABLE EnumItem (
    Id TEXT PRIMARY KEY,
    Name TEXT,
    Value INTEGER,
    DataOrder INTEGER,
    Owner TEXT,
    Flag INTEGER DEFAULT 0                           -- upgrade
);

CREATE TABLE SmartBitItem (
    Id TEXT PRIMARY KEY,
    Bit INTEGER,
    FalseName TEXT,
    TrueName TEXT,
    DataOrder INTEGER,
    Owner TEXT,
    Flag INTEGER DEFAULT 0                           -- upgrade
);

CREATE TABLE StructItem (
    MaxNum TEXT,
    MinNum TEXT,
    Id TEXT PRIMARY KEY,
    Name TEXT,
    ItemType TEXT,
    DataOrder INTEGER,
    Owner TEXT,
    ReadAccessLevel INTEGER,
    WriteAccessLevel INTEGER,
    Flag INTEGER DEFAULT 0,                          -- upgrade
    Expr TEXT DEFAULT NULL                           -- upgrade
);

CREATE TABLE AIData (
    Id TEXT PRIMARY KEY,
    Name TEXT,
    Expr TEXT DEFAULT NULL                           -- upgrade
);

CREATE TABLE AOData (
    Id TEXT PRIMARY KEY,
    Name TEXT,
    Expr TEXT DEFAULT NULL                           -- upgrade
);

CREATE TABLE DIData (Id TEXT PRIMARY KEY, Name TEXT);
CREATE TABLE DOData (Id TEXT PRIMARY KEY, Name TEXT);
CREATE TABLE CounterData (Id TEXT PRIMARY KEY, Name TEXT);

-- The built-in types.
INSERT INTO DataType (Id, Name, CurrentType, EnumIntegerWidth, HexSize, VStringSize, BitStringWidth, SmartBitWidth) VALUES
    ('00000000-0000-0000-0000-000000000002', 'Byte', 2, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000008', 'SByte', 8, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000005', 'Int16', 5, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000006', 'Int32', 6, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000011', 'UInt16', 11, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000012', 'UInt32', 12, 8, 32768, 32, 8, 8),
    ('00000000-0000-0000-0000-000000000007', 'IPAddress', 7, 8, 32768, 32, 8, 8);
INSERT INTO DataType (Id, Name, CurrentType, EnumIntegerWidth, HexSize, VStringSize, BitStringWidth, SmartBitWidth) VALUES ('00000000-0000-0000-0000-000000000014', 'Float', 14, 8, 32768, 32, 8, 8);   -- upgrade
