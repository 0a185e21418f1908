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
