-- Stand-in for SQL Server's membership database: the tables that Mono's SqliteMembershipProvider
-- and SqliteRoleProvider work on, and that of the profile provider in SqliteSerializedProfileProvider.cs.
-- User and role names compare without case, as on SQL Server. Running it makes the store anew.
DROP TABLE IF EXISTS Users;
DROP TABLE IF EXISTS Roles;
DROP TABLE IF EXISTS UsersInRoles;
DROP TABLE IF EXISTS ProfileValues;

CREATE TABLE Users (
    pId TEXT PRIMARY KEY,
    Username TEXT NOT NULL COLLATE NOCASE,
    ApplicationName TEXT NOT NULL,
    Email TEXT,
    Comment TEXT,
    Password TEXT NOT NULL,
    PasswordQuestion TEXT,
    PasswordAnswer TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
    IsApproved BOOLEAN,
    LastActivityDate DATETIME,
    LastLoginDate DATETIME,
    LastPasswordChangedDate DATETIME,
    CreationDate DATETIME,
    IsLockedOut BOOLEAN,
    LastLockedOutDate DATETIME,
    FailedPasswordAttemptCount INTEGER,
    FailedPasswordAttemptWindowStart DATETIME,
    FailedPasswordAnswerAttemptCount INTEGER,
    FailedPasswordAnswerAttemptWindowStart DATETIME,
    UNIQUE (Username, ApplicationName)
);

CREATE TABLE Roles (
    Rolename TEXT NOT NULL COLLATE NOCASE,
    ApplicationName TEXT NOT NULL,
    PRIMARY KEY (Rolename, ApplicationName)
);

CREATE TABLE UsersInRoles (
    Username TEXT NOT NULL COLLATE NOCASE,
    Rolename TEXT NOT NULL COLLATE NOCASE,
    ApplicationName TEXT NOT NULL,
    PRIMARY KEY (Username, Rolename, ApplicationName)
);

CREATE TABLE ProfileValues (
    Username TEXT NOT NULL COLLATE NOCASE,
    ApplicationName TEXT NOT NULL,
    Name TEXT NOT NULL,
    Value TEXT,
    PRIMARY KEY (Username, ApplicationName, Name)
);
