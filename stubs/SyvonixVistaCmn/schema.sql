-- Stand-in for the missing SyvonixVistaCmn library: the tables it reads and writes (MariaDB).
CREATE TABLE Rights (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  PasswordExpiration INT NOT NULL DEFAULT 0,
  PasswordQuality INT NOT NULL DEFAULT 0,
  Permissions TEXT NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE Groups (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  LicenceExpiration DOUBLE NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE Languages (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  Abbreviation VARCHAR(16) NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE Users (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  GUID VARCHAR(36) NOT NULL,
  Login VARCHAR(255) NOT NULL,
  Password VARCHAR(255) NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Email VARCHAR(512) NOT NULL DEFAULT '',
  AuthenticityToken VARCHAR(64) NOT NULL,
  GroupId INT NOT NULL,
  RightId INT NOT NULL,
  IsDisabled TINYINT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0,
  ConcurrentSessionsDisabled TINYINT NOT NULL DEFAULT 0,
  DateOfPasswordChange DOUBLE NOT NULL DEFAULT 0,
  LastSessionId VARCHAR(64) NOT NULL DEFAULT '',
  LastSessionActivity DOUBLE NOT NULL DEFAULT 0,
  LastConnection DOUBLE NOT NULL DEFAULT 0,
  LastSurveyId INT NOT NULL DEFAULT 0,
  DefaultSurveyId INT NOT NULL DEFAULT 0,
  LanguageId INT NOT NULL DEFAULT 0,
  UIPreferences TEXT
);

CREATE TABLE Surveys (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL,
  GroupId INT NOT NULL,
  DataSourceType INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE SurveySettings (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  SurveyId INT NOT NULL,
  SettingsId INT NOT NULL DEFAULT 0,
  LanguageId INT NOT NULL DEFAULT 0,
  SubPopulationId INT NOT NULL DEFAULT 0,
  UniverseId INT NOT NULL DEFAULT 0,
  WeightingId INT NOT NULL DEFAULT 0,
  LevelId INT NOT NULL DEFAULT 0,
  TabStyleId INT NOT NULL DEFAULT 0,
  ChartTemplateId INT NOT NULL DEFAULT 0,
  CaptionInTree INT NOT NULL DEFAULT 0,
  CaptionInProfile INT NOT NULL DEFAULT 0,
  WaveIds VARCHAR(1024) NOT NULL DEFAULT ''
);

-- Resources and sharing: uploaded files, the sharings of every stored item (EntityType is the
-- table's InternalEntityName, ContactType a UserEntityType), users' default sharings per survey,
-- the company (the one organization) and the groups' GUIDs (contacts are sent by GUID).
CREATE TABLE Resources (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  GUID VARCHAR(36) NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  FileName VARCHAR(255) NOT NULL DEFAULT '',
  Type INT NOT NULL DEFAULT 0,
  Content LONGBLOB,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0,
  UNIQUE KEY (GUID)
);

CREATE TABLE Sharings (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EntityType VARCHAR(64) NOT NULL,
  EntityId INT NOT NULL,
  ContactType INT NOT NULL,
  ContactId INT NOT NULL,
  Permission INT NOT NULL DEFAULT 0,
  Resharing INT NOT NULL DEFAULT 0,
  UNIQUE KEY (EntityType, EntityId, ContactType, ContactId)
);

CREATE TABLE DefaultSharings (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  SurveyId INT NOT NULL,
  ContactType INT NOT NULL,
  ContactId INT NOT NULL,
  Permission INT NOT NULL DEFAULT 0,
  Resharing INT NOT NULL DEFAULT 0
);

CREATE TABLE Companies (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  GUID VARCHAR(36) NOT NULL,
  Name VARCHAR(255) NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

ALTER TABLE Groups ADD GUID VARCHAR(36) NOT NULL DEFAULT '';

-- Activity log: one row per logged action; Servers names the machines that served them.
CREATE TABLE Servers (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL UNIQUE
);

CREATE TABLE Activity (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ParentId INT NULL,
  QueryId VARCHAR(36) NOT NULL,
  SessionId VARCHAR(64) NULL,
  Source VARCHAR(64) NOT NULL,
  Action VARCHAR(255) NOT NULL,
  Request MEDIUMTEXT,
  ErrorCode INT NULL,
  ResponseMeta TEXT,
  EntityType VARCHAR(255) NULL,
  EntityId INT NULL,
  ServerTimeCreation DATETIME NOT NULL,
  ClientTimeCreation DATETIME NULL,
  ElapsedTimeMs INT NULL,
  AjaxFrameworkVersion VARCHAR(64) NULL,
  ServerAPIVersion VARCHAR(64) NULL,
  ClientAppName VARCHAR(255) NULL,
  ClientAppVersion VARCHAR(64) NULL,
  HostAppName VARCHAR(255) NULL,
  HostAppVersion VARCHAR(64) NULL,
  UrlReferrer VARCHAR(2048) NULL,
  IPAddress VARCHAR(64) NULL,
  AuthContext VARCHAR(64) NULL,
  UserId VARCHAR(36) NULL,
  SurveyId INT NOT NULL DEFAULT 0,
  WebServerId INT NOT NULL DEFAULT 0,
  AVSServerId INT NOT NULL DEFAULT 0,
  AVSLogId INT NULL
);
