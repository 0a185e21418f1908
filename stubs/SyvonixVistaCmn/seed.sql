-- Stand-in for the missing SyvonixVistaCmn library: the plainest data that lets each job run.
-- The administrator signs in as admin / Admin#2026 (the stored password and email are the
-- stand-in's Rijndael cipher text, as FindUser compares them).
INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (1, 'Administrator', 0, 0, '{"profiles":2,"portfolios":2,"portfolioLinks":2,"calculatedQuestions":2,"subPopulations":2,"xTabSettings":2,"properties":{"subPopulations":true,"tabStyles":true,"chartTemplates":true,"levels":true,"universes":true,"weightings":true,"calculations":true,"waves":true,"resources":true}}');

INSERT INTO Groups (Id, Name, LicenceExpiration) VALUES (1, 'Administrators', 0);

INSERT INTO Languages (Id, Name, Abbreviation) VALUES (1, 'English', 'en'), (2, 'French', 'fr');

INSERT INTO Users (Id, GUID, Login, Password, Name, Email, AuthenticityToken, GroupId, RightId, DateOfPasswordChange, LanguageId) VALUES
  (1, '8d0c6a52-5b1e-4f0e-9a51-2f3c1d7e9b01', 'admin', 'nt6zPDSpQMvEFG+u5gAJaA==', 'Administrator',
   'OwTXYyH7MJn8ZWHyvZOuymTJF/NNOODQi+btU63fDzc=', 'f3b1c9e2a4d84e6b9c0a7d5e3f2b1a90', 1, 1, 46000, 1);

INSERT INTO Surveys (Id, Name, GroupId, DataSourceType) VALUES (1, 'Customer satisfaction', 1, 0);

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
  (36, '34841ed3-5f6a-45ac-a65d-6bb70727e2c7', 'oldpass', 'A4Fm1Rd/R+QRt2qLl/tw6Q==', '1cc4ce3976f74aab89dbf95b41ce16da', 1, 32, 0, 0, 0, 45000);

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
