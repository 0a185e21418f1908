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

-- Resources and sharing: the administrator's right sees all contacts; a second user (analyst /
-- Analyst#2026, a right without it) in the administrator's group; a second group; the company.
UPDATE Rights SET Permissions = JSON_INSERT(Permissions, '$.seeAllContacts', 1) WHERE Id = 1;
INSERT INTO Rights (Id, Name, PasswordExpiration, PasswordQuality, Permissions) VALUES
  (2, 'Analyst', 0, 0, '{"properties":{"resources":true}}');
UPDATE Groups SET GUID = '5f1e2d3c-4b5a-4969-8877-665544332211' WHERE Id = 1;
INSERT INTO Groups (Id, Name, GUID) VALUES (2, 'Analysts', '6a2b3c4d-5e6f-4a1b-9c2d-3e4f5a6b7c8d');
INSERT INTO Users (Id, GUID, Login, Password, Name, Email, AuthenticityToken, GroupId, RightId, DateOfPasswordChange, LanguageId) VALUES
  (2, '2b7e9f10-3c4d-4e5f-8a9b-0c1d2e3f4a5b', 'analyst', 'wEdo/Du+ojolo0uDks8png==', 'Analyst',
   'EXV4HZ3xPkoOeIKcKeT+JzrmxZ4IbA2mU6ou7fBUCdM=', '0a1b2c3d4e5f40718293a4b5c6d7e8f9', 1, 2, 46000, 1);
INSERT INTO Companies (Id, GUID, Name) VALUES (1, '9c8b7a69-5847-4362-9150-a1b2c3d4e5f6', 'BrivaRix');
