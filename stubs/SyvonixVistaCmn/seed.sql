-- Stand-in for the missing SyvonixVistaCmn library: the plainest data that lets each job run.
-- The administrator signs in as admin / Admin#2026 (the stored password and email are the
-- stand-in's Rijndael cipher text, as FindUser compares them); its last survey is survey 1.
INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (1, 'Administrator', 0, 0, '{"profiles":2,"portfolios":2,"portfolioLinks":2,"calculatedQuestions":2,"subPopulations":2,"xTabSettings":2,"properties":{"subPopulations":true,"tabStyles":true,"chartTemplates":true,"levels":true,"universes":true,"weightings":true,"calculations":true,"waves":true,"resources":true}}');

-- The signing-in users' group holds its licence until 2050-01-01 (an OLE date, as ValidateUser compares it).
INSERT INTO Groups (Id, Name, LicenceExpiration) VALUES (1, 'Administrators', 54789);

INSERT INTO Languages (Id, Name, Abbreviation) VALUES (1, 'English', 'en'), (2, 'French', 'fr');

INSERT INTO Users (Id, GUID, Login, Password, Name, Email, AuthenticityToken, GroupId, RightId, DateOfPasswordChange, LanguageId, LastSurveyId) VALUES
  (1, '8d0c6a52-5b1e-4f0e-9a51-2f3c1d7e9b01', 'admin', 'nt6zPDSpQMvEFG+u5gAJaA==', 'Administrator',
   'OwTXYyH7MJn8ZWHyvZOuymTJF/NNOODQi+btU63fDzc=', 'f3b1c9e2a4d84e6b9c0a7d5e3f2b1a90', 1, 1, 46000, 1, 1);

-- Sign-in, licence and password rules, user account: users of their own for the tests (password
-- Member#2026 for all); a group whose licence date is past, a right that grades passwords (level
-- Two: good quality) and one whose passwords expire after 30 days.
INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (31, 'Good passwords', 0, 3, '{}'), (32, 'Expiring passwords', 30, 0, '{}');

INSERT INTO Groups (Id, Name, LicenceExpiration) VALUES (31, 'Expired licence', 45000);

INSERT INTO Users (Id, GUID, Login, Password, AuthenticityToken, GroupId, RightId, IsDisabled, IsDeleted, ConcurrentSessionsDisabled, DateOfPasswordChange) VALUES
  (31, '4774b6fd-9e4b-40e0-b922-b93483415aae', 'member', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', '5df33e9a5b1a43e288bda39c42f7862d', 1, 31, 0, 0, 0, 46000),
  (32, '20e29bb2-79e4-4f40-ad48-e9e825e46958', 'analyst', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', 'cb8d54da77ab40b2bd3e52ea93198090', 1, 31, 0, 0, 0, 46000),
  (33, 'de3031c0-bdfa-4c2a-bc8c-e31fa390e6bf', 'disabled', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', 'db0ce4fb80144d62a6e4f623a92ebab4', 1, 1, 1, 0, 0, 46000),
  (34, 'd129fbb0-63b0-4530-8b15-ea1b886e70f8', 'deleted', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', '30e911aaaf0343c3a9151c9f3316f9db', 1, 1, 0, 1, 0, 46000),
  (35, 'da76e404-4a2c-43af-a391-41493653a425', 'expired', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', 'e118f8a95d1741c08c99a9a4509143b5', 31, 1, 0, 0, 0, 46000),
  (36, '34841ed3-5f6a-45ac-a65d-6bb70727e2c7', 'oldpass', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', '1cc4ce3976f74aab89dbf95b41ce16da', 1, 32, 0, 0, 0, 45000),
  (37, '8e76358f-0caf-45c3-a247-d37ce0db362b', 'solo', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', '09c613553ce24aa2bdd1e62cd9dfc250', 1, 1, 0, 0, 1, 46000);

-- Explicit token + password sign-in: tokenuser / Token#2026, its password stored as the stand-in's
-- DES-CFB cipher text (as FindUserByAuthenticityTokenAndPassword compares it).
INSERT INTO Users (Id, GUID, Login, Password, AuthenticityToken, GroupId, RightId, DateOfPasswordChange) VALUES
  (38, '92e135f6-8d91-41d3-a6e4-62281395b9f4', 'tokenuser', 'tauoHuEvMhmBCg==', '208f9ede6af149629168eccd81effbcb', 1, 1, 46000);

-- Resources and sharing: the administrator's right sees all contacts; a second user (reader /
-- Reader#2026, a right without it) in the administrator's group; a second group; the company.
UPDATE Rights SET Permissions = JSON_INSERT(Permissions, '$.seeAllContacts', 1) WHERE Id = 1;
INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (2, 'Analyst', 0, 0, '{"properties":{"resources":true}}');
UPDATE Groups SET GUID = '5f1e2d3c-4b5a-4969-8877-665544332211' WHERE Id = 1;
INSERT INTO Groups (Id, Name, GUID) VALUES (2, 'Analysts', '6a2b3c4d-5e6f-4a1b-9c2d-3e4f5a6b7c8d');
INSERT INTO Users (Id, GUID, Login, Password, Name, Email, AuthenticityToken, GroupId, RightId, DateOfPasswordChange, LanguageId) VALUES
  (2, '2b7e9f10-3c4d-4e5f-8a9b-0c1d2e3f4a5b', 'reader', 'N2gOOL/LpJAeQQVUKXidTA==', 'Reader',
   'uQ7zu5wCd75jzJ04fML1ReAoNAdA0AuKIIHoAR3skrU=', '0a1b2c3d4e5f40718293a4b5c6d7e8f9', 1, 2, 46000, 1);
INSERT INTO Companies (Id, GUID, Name) VALUES (1, '9c8b7a69-5847-4362-9150-a1b2c3d4e5f6', 'BrivaRix');

INSERT INTO Surveys (Id, Name, GroupId, DataSourceType, IsDeleted) VALUES
  (1, 'Customer satisfaction', 1, 2, 0),
  (2, 'Staff survey', 40, 2, 0),
  (3, 'Old customer survey', 1, 2, 1),
  (4, 'Brand tracking', 1, 0, 0);

-- Surveys and their structure. Survey 1 is the survey of the jobs (a SurfFile, so it has waves);
-- 2 belongs to another group, 3 is deleted, 4 has no waves (not a SurfFile) and no questions.
-- The user viewer (group 1, password Admin#2026) has a right without the properties section.
INSERT INTO Groups (Id, Name, LicenceExpiration) VALUES (40, 'Staff', 0);

INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (40, 'Viewer', 0, 0, '{"profiles":1,"xTabSettings":1}');

INSERT INTO Users (Id, GUID, Login, Password, Name, Email, AuthenticityToken, GroupId, RightId, DateOfPasswordChange, LanguageId) VALUES
  (40, '5b7e2c14-9d3a-4f61-8c2e-7a1d9e4b3c40', 'viewer', 'nt6zPDSpQMvEFG+u5gAJaA==', 'Viewer', '',
   '0c6d2e8b4a1f47d39e5b7a2c4d6e8f40', 1, 40, 46000, 1);

INSERT INTO SurveyLanguages (Id, SurveyId, Name, Abbreviation, Visible) VALUES
  (1, 1, 'English', 'en', 1), (2, 1, 'French', 'fr', 1);

INSERT INTO LoopLevels (Id, SurveyId, Caption) VALUES (1, 1, 'Interview');

INSERT INTO Questions (Id, SurveyId, ParentId, Position, Type, Shortcut, Caption, LevelId, IsHidden) VALUES
  (1, 1, 0, 1, 0, 'PROFILE', 'About you', 1, 0),
  (2, 1, 1, 1, 1, 'GENDER', 'Gender of the respondent', 1, 0),
  (3, 1, 1, 2, 1, 'AGE', 'Age band', 1, 0),
  (4, 1, 0, 2, 0, 'OPINION', 'Your opinion', 1, 0),
  (5, 1, 4, 1, 2, 'PRODUCTS', 'Products used', 1, 0),
  (6, 1, 4, 2, 3, 'SATISFACTION', 'Overall satisfaction (0-10)', 1, 0),
  (7, 1, 4, 3, 4, 'COMMENT', 'Comment on our service', 1, 0),
  (8, 1, 0, 3, 3, 'WEIGHT', 'Weight of the interview', 1, 1);

INSERT INTO Responses (Id, QuestionId, EntryCode, Caption, Position) VALUES
  (1, 2, '1', 'Male', 1), (2, 2, '2', 'Female', 2),
  (3, 3, '1', '18-24', 1), (4, 3, '2', '25-34', 2), (5, 3, '3', '35-49', 3), (6, 3, '4', '50 and over', 4),
  (7, 5, '1', 'Product A', 1), (8, 5, '2', 'Product B', 2), (9, 5, '3', 'Product C', 3);

INSERT INTO Waves (Id, SurveyId, Name) VALUES (1, 1, 'Wave 1'), (2, 1, 'Wave 2');

INSERT INTO Universes (Id, SurveyId, Name, Script) VALUES (1, 1, 'Aged 25 and over', '^AGE^ > 1');

INSERT INTO Weightings (Id, SurveyId, Name, QuestionId) VALUES (1, 1, 'Interview weight', 8);

-- 30 interviews, 15 per wave, with their answers (GENDER 20 male and 10 female).
INSERT INTO Interviews (Id, SurveyId, WaveId) VALUES
  (1, 1, 1), (2, 1, 1), (3, 1, 1), (4, 1, 1), (5, 1, 1), (6, 1, 1),
  (7, 1, 1), (8, 1, 1), (9, 1, 1), (10, 1, 1), (11, 1, 1), (12, 1, 1),
  (13, 1, 1), (14, 1, 1), (15, 1, 1), (16, 1, 2), (17, 1, 2), (18, 1, 2),
  (19, 1, 2), (20, 1, 2), (21, 1, 2), (22, 1, 2), (23, 1, 2), (24, 1, 2),
  (25, 1, 2), (26, 1, 2), (27, 1, 2), (28, 1, 2), (29, 1, 2), (30, 1, 2);

INSERT INTO Answers (InterviewId, QuestionId, ResponseId, NumericValue, TextValue) VALUES
  (1, 2, 1, NULL, NULL), (1, 3, 6, NULL, NULL), (1, 6, NULL, 7, NULL), (1, 8, NULL, 1, NULL),
  (2, 2, 1, NULL, NULL), (2, 3, 5, NULL, NULL), (2, 5, 7, NULL, NULL), (2, 6, NULL, 3, NULL),
  (2, 8, NULL, 1.25, NULL), (3, 2, 2, NULL, NULL), (3, 3, 4, NULL, NULL), (3, 5, 8, NULL, NULL),
  (3, 6, NULL, 10, NULL), (3, 8, NULL, 0.75, NULL), (4, 2, 1, NULL, NULL), (4, 3, 3, NULL, NULL),
  (4, 5, 7, NULL, NULL), (4, 6, NULL, 6, NULL), (4, 8, NULL, 1, NULL), (5, 2, 1, NULL, NULL),
  (5, 3, 6, NULL, NULL), (5, 5, 9, NULL, NULL), (5, 6, NULL, 2, NULL), (5, 7, NULL, NULL, 'Fast delivery'),
  (5, 8, NULL, 1.25, NULL), (6, 2, 2, NULL, NULL), (6, 3, 5, NULL, NULL), (6, 5, 7, NULL, NULL),
  (6, 5, 8, NULL, NULL), (6, 6, NULL, 9, NULL), (6, 8, NULL, 0.75, NULL), (7, 2, 1, NULL, NULL),
  (7, 3, 4, NULL, NULL), (7, 6, NULL, 5, NULL), (7, 8, NULL, 1, NULL), (8, 2, 1, NULL, NULL),
  (8, 3, 3, NULL, NULL), (8, 5, 7, NULL, NULL), (8, 6, NULL, 1, NULL), (8, 8, NULL, 1.25, NULL),
  (9, 2, 2, NULL, NULL), (9, 3, 6, NULL, NULL), (9, 5, 8, NULL, NULL), (9, 6, NULL, 8, NULL),
  (9, 8, NULL, 0.75, NULL), (10, 2, 1, NULL, NULL), (10, 3, 5, NULL, NULL), (10, 5, 7, NULL, NULL),
  (10, 5, 9, NULL, NULL), (10, 6, NULL, 4, NULL), (10, 7, NULL, NULL, 'Too expensive'), (10, 8, NULL, 1, NULL),
  (11, 2, 1, NULL, NULL), (11, 3, 4, NULL, NULL), (11, 6, NULL, 0, NULL), (11, 8, NULL, 1.25, NULL),
  (12, 2, 2, NULL, NULL), (12, 3, 3, NULL, NULL), (12, 5, 7, NULL, NULL), (12, 5, 8, NULL, NULL),
  (12, 6, NULL, 7, NULL), (12, 8, NULL, 0.75, NULL), (13, 2, 1, NULL, NULL), (13, 3, 6, NULL, NULL),
  (13, 6, NULL, 3, NULL), (13, 8, NULL, 1, NULL), (14, 2, 1, NULL, NULL), (14, 3, 5, NULL, NULL),
  (14, 5, 7, NULL, NULL), (14, 6, NULL, 10, NULL), (14, 8, NULL, 1.25, NULL), (15, 2, 2, NULL, NULL),
  (15, 3, 4, NULL, NULL), (15, 5, 8, NULL, NULL), (15, 5, 9, NULL, NULL), (15, 6, NULL, 6, NULL),
  (15, 7, NULL, NULL, 'Great support'), (15, 8, NULL, 0.75, NULL), (16, 2, 1, NULL, NULL), (16, 3, 3, NULL, NULL),
  (16, 5, 7, NULL, NULL), (16, 6, NULL, 2, NULL), (16, 8, NULL, 1, NULL), (17, 2, 1, NULL, NULL),
  (17, 3, 6, NULL, NULL), (17, 6, NULL, 9, NULL), (17, 8, NULL, 1.25, NULL), (18, 2, 2, NULL, NULL),
  (18, 3, 5, NULL, NULL), (18, 5, 7, NULL, NULL), (18, 5, 8, NULL, NULL), (18, 6, NULL, 5, NULL),
  (18, 8, NULL, 0.75, NULL), (19, 2, 1, NULL, NULL), (19, 3, 4, NULL, NULL), (19, 6, NULL, 1, NULL),
  (19, 8, NULL, 1, NULL), (20, 2, 1, NULL, NULL), (20, 3, 3, NULL, NULL), (20, 5, 7, NULL, NULL),
  (20, 5, 9, NULL, NULL), (20, 6, NULL, 8, NULL), (20, 7, NULL, NULL, 'Website is slow'), (20, 8, NULL, 1.25, NULL),
  (21, 2, 2, NULL, NULL), (21, 3, 6, NULL, NULL), (21, 5, 8, NULL, NULL), (21, 6, NULL, 4, NULL),
  (21, 8, NULL, 0.75, NULL), (22, 2, 1, NULL, NULL), (22, 3, 5, NULL, NULL), (22, 5, 7, NULL, NULL),
  (22, 6, NULL, 0, NULL), (22, 8, NULL, 1, NULL), (23, 2, 1, NULL, NULL), (23, 3, 4, NULL, NULL),
  (23, 6, NULL, 7, NULL), (23, 8, NULL, 1.25, NULL), (24, 2, 2, NULL, NULL), (24, 3, 3, NULL, NULL),
  (24, 5, 7, NULL, NULL), (24, 5, 8, NULL, NULL), (24, 6, NULL, 3, NULL), (24, 8, NULL, 0.75, NULL),
  (25, 2, 1, NULL, NULL), (25, 3, 6, NULL, NULL), (25, 5, 9, NULL, NULL), (25, 6, NULL, 10, NULL),
  (25, 7, NULL, NULL, 'Very satisfied'), (25, 8, NULL, 1, NULL), (26, 2, 1, NULL, NULL), (26, 3, 5, NULL, NULL),
  (26, 5, 7, NULL, NULL), (26, 6, NULL, 6, NULL), (26, 8, NULL, 1.25, NULL), (27, 2, 2, NULL, NULL),
  (27, 3, 4, NULL, NULL), (27, 5, 8, NULL, NULL), (27, 6, NULL, 2, NULL), (27, 8, NULL, 0.75, NULL),
  (28, 2, 1, NULL, NULL), (28, 3, 3, NULL, NULL), (28, 5, 7, NULL, NULL), (28, 6, NULL, 9, NULL),
  (28, 8, NULL, 1, NULL), (29, 2, 1, NULL, NULL), (29, 3, 6, NULL, NULL), (29, 6, NULL, 5, NULL),
  (29, 8, NULL, 1.25, NULL), (30, 2, 2, NULL, NULL), (30, 3, 5, NULL, NULL), (30, 5, 7, NULL, NULL),
  (30, 5, 8, NULL, NULL), (30, 5, 9, NULL, NULL), (30, 6, NULL, 1, NULL), (30, 7, NULL, NULL, 'Will buy again'),
  (30, 8, NULL, 0.75, NULL);

-- Chart templates and tab styles: one of each, the administrator's.
INSERT INTO ChartTemplates (Id, Name, ApplyTo, Definition, CreatedBy) VALUES
  (1, 'Bars', 1, '{"type":"bar","options":{"legend":{"display":true}}}', 1);
INSERT INTO TabStyles (Id, Name, ApplyTo, Definition, CreatedBy) VALUES
  (1, 'Classic', 1, '@border: #999;\nfont-size: 12px;\ntd { border: 1px solid @border; &.total { font-weight: bold; } }', 1);

-- Profiles, sub-populations and calculated questions of the administrator on survey 1: a
-- profile of GENDER (Female hidden) and AGE, the sub-population of the men (20 interviews), a
-- calculated question of the satisfied (SATISFACTION of 7 and over: 11 interviews).
INSERT INTO ProfileQuestions (Id, SurveyId, Name, ApplyTo, Definition, CreatedBy) VALUES
  (1, 1, 'About you', 1, '<questions><question key="2" caption="Gender"><response entryCode="1" caption="Male" type="0" visible="true" groupAll="false" isLeave="false" /><response entryCode="2" caption="Female" type="0" visible="false" groupAll="false" isLeave="false" /></question><question key="3" caption="Age band" /></questions>', 1);

INSERT INTO SubPopulations (Id, SurveyId, Name, Description, ApplyTo, Script, CreatedBy) VALUES
  (1, 1, 'Men', 'Male respondents', 1, '^GENDER^ Has {1}', 1);

INSERT INTO CalculatedQuestions (Id, SurveyId, Name, LongCaption, ApplyTo, LevelId, Type, Script, Responses, CreatedBy) VALUES
  (1, 1, 'SATISFIED', 'Satisfied customers', 1, 1, 0, '^SATISFACTION^ >= 7', '[]', 1);

-- Portfolio link layouts: the one page that ships (Portfolio/Layouts/default.html).
INSERT INTO PortfolioLinksLayouts (Id, Name, PagePath) VALUES (1, 'Default', 'default.html');
