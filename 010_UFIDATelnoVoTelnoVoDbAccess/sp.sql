-- Schema of sp.mdb, the patch database that SPHandle and DBDal read (columns and types from their SQL).
-- On Windows it is an Access file; here the install script makes a SQLite file from this script.
-- Text compares without regard to case, as in Access.
CREATE TABLE SPPublishInfo (
  spid TEXT COLLATE NOCASE,
  spname TEXT COLLATE NOCASE,
  productLine TEXT COLLATE NOCASE,
  version TEXT COLLATE NOCASE,
  modules TEXT COLLATE NOCASE,
  lang TEXT COLLATE NOCASE,
  sptype INTEGER,
  installtype INTEGER,
  installsite INTEGER,
  ishotfix INTEGER,
  iscommon INTEGER,
  companyname TEXT COLLATE NOCASE,
  publishsite TEXT COLLATE NOCASE,
  publishtime DATETIME,
  publishdesc TEXT COLLATE NOCASE,
  publishtype INTEGER,
  problemid TEXT COLLATE NOCASE,
  problemdesc TEXT COLLATE NOCASE,
  relysp TEXT COLLATE NOCASE
);
CREATE TABLE ClientInfo (
  client TEXT COLLATE NOCASE,
  spname TEXT COLLATE NOCASE,
  setuptime TEXT COLLATE NOCASE,
  clienttype TEXT COLLATE NOCASE
);
CREATE TABLE ServerInfo (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  name TEXT COLLATE NOCASE,
  type INTEGER
);
CREATE TABLE Setting (
  [key] TEXT COLLATE NOCASE,
  [value] TEXT COLLATE NOCASE
);
