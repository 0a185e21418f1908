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
  WaveIds VARCHAR(1024) NOT NULL DEFAULT '',
  TotalResponses TEXT
);

-- Surveys and their structure: languages, questionnaire (questions and responses), waves,
-- interviews and their answers, universes, weightings and loop levels.
CREATE TABLE SurveyLanguages (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  Abbreviation VARCHAR(16) NOT NULL,
  Visible BOOLEAN NOT NULL DEFAULT 1,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE LoopLevels (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Caption VARCHAR(255) NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

-- Type: 0 chapter, 1 closed single, 2 closed multiple, 3 numeric, 4 open. ParentId: the chapter
-- (0 at the top of the questionnaire).
CREATE TABLE Questions (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  ParentId INT NOT NULL DEFAULT 0,
  Position INT NOT NULL DEFAULT 0,
  Type INT NOT NULL,
  Shortcut VARCHAR(64) NOT NULL,
  Caption VARCHAR(1024) NOT NULL,
  LevelId INT NOT NULL DEFAULT 0,
  IsHidden BOOLEAN NOT NULL DEFAULT 0,
  INDEX (SurveyId, ParentId)
);

-- Type: 0 standard, 1 group, 2 calculated (eResponseType).
CREATE TABLE Responses (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  QuestionId INT NOT NULL,
  EntryCode VARCHAR(64) NOT NULL,
  Caption VARCHAR(1024) NOT NULL,
  Position INT NOT NULL DEFAULT 0,
  Type INT NOT NULL DEFAULT 0,
  INDEX (QuestionId)
);

CREATE TABLE Waves (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE Interviews (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  WaveId INT NOT NULL DEFAULT 0,
  INDEX (SurveyId)
);

-- One row per answer: the response of a closed question (one row per response given to a
-- multiple one), the value of a numeric question or the text of an open one.
CREATE TABLE Answers (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  InterviewId INT NOT NULL,
  QuestionId INT NOT NULL,
  ResponseId INT NULL,
  NumericValue DOUBLE NULL,
  TextValue TEXT NULL,
  INDEX (QuestionId),
  INDEX (InterviewId)
);

-- Script: the filter that the interviews of the universe meet.
CREATE TABLE Universes (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  Script TEXT NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

-- QuestionId: the numeric question whose value is the weight of an interview.
CREATE TABLE Weightings (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL,
  QuestionId INT NOT NULL,
  IsDeleted TINYINT NOT NULL DEFAULT 0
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

-- The request cache: cached answers by key, survey and user (0: shared). Expiration: -1 never,
-- -2 until the end of the day it was saved (survey dependencies), n > 0 after n seconds.
CREATE TABLE DbCache (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CacheKey VARCHAR(255) NOT NULL,
  SurveyId INT NOT NULL DEFAULT 0,
  UserId INT NOT NULL DEFAULT 0,
  Data MEDIUMTEXT NOT NULL,
  Expiration INT NOT NULL DEFAULT -1,
  SavedAt DATETIME NOT NULL,
  UNIQUE KEY (CacheKey, SurveyId, UserId)
);

-- XTab settings, chart templates and tab styles: Definition holds the settings' merge options and
-- calculations (JSON), a chart's options (JSON) or a style's LESS; XTab settings of SurveyId 0
-- apply to every survey.
CREATE TABLE XTabSettings (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  SurveyId INT NOT NULL DEFAULT 0,
  ApplyTo INT NOT NULL DEFAULT 0,
  Definition MEDIUMTEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE ChartTemplates (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  ApplyTo INT NOT NULL DEFAULT 0,
  Definition MEDIUMTEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE TabStyles LIKE ChartTemplates;

-- Profiles, sub-populations and calculated questions (stored items of a survey, shared through
-- Sharings). A profile's Definition is its questions as XML; a sub-population's Script is its
-- filter; a temporary sub-population is kept for its session (SessionId); a calculated question
-- has one Script (Type 0) or one per response (Type 1, Responses: [{"caption","script"}] JSON).
CREATE TABLE ProfileQuestions (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  ApplyTo INT NOT NULL DEFAULT 0,
  Definition MEDIUMTEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE SubPopulations (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Description TEXT,
  ApplyTo INT NOT NULL DEFAULT 0,
  Script TEXT NOT NULL,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE TemporarySubPopulations LIKE SubPopulations;
ALTER TABLE TemporarySubPopulations ADD SessionId VARCHAR(64) NOT NULL DEFAULT '';

CREATE TABLE CalculatedQuestions (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  LongCaption VARCHAR(1024) NOT NULL DEFAULT '',
  ApplyTo INT NOT NULL DEFAULT 0,
  LevelId INT NOT NULL DEFAULT 0,
  Type INT NOT NULL DEFAULT 0,
  Script TEXT,
  Responses TEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

-- Portfolios, their items and links, link layouts and themes. An item's Definition is its
-- cross-tab or raw data definition (JSON) or its section page's HTML, Position its rank in the
-- portfolio; a link's Definition holds its resources and what its visitors may choose (JSON),
-- ExpireAt an OLE Automation date (0: never); a layout's PagePath is its page under
-- Portfolio/Layouts/; a theme's Definition is its CSS.
CREATE TABLE Portfolios (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  ApplyTo INT NOT NULL DEFAULT 0,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE PortfolioItems (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PortfolioId INT NOT NULL,
  SurveyId INT NOT NULL,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Type INT NOT NULL DEFAULT 0,
  Position INT NOT NULL DEFAULT 0,
  Definition MEDIUMTEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE PortfolioLinks (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SurveyId INT NOT NULL,
  PortfolioId INT NOT NULL DEFAULT 0,
  LinkId VARCHAR(25) NOT NULL DEFAULT '',
  Name VARCHAR(255) NOT NULL DEFAULT '',
  Description TEXT,
  DefaultPortfolioItemId INT NOT NULL DEFAULT 0,
  LayoutId INT NOT NULL DEFAULT 0,
  ThemeId INT NOT NULL DEFAULT 0,
  ExpireAt DOUBLE NOT NULL DEFAULT 0,
  Definition MEDIUMTEXT,
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE PortfolioLinksLayouts (
  Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(255) NOT NULL DEFAULT '',
  PagePath VARCHAR(255) NOT NULL DEFAULT '',
  CreatedBy INT NOT NULL DEFAULT 0,
  IsDeleted TINYINT NOT NULL DEFAULT 0
);

CREATE TABLE PortfolioLinksThemes LIKE ChartTemplates;
