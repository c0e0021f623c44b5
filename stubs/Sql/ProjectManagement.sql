-- Stand-in for the core project-management module's database: the projects, the tasks and their
-- metadata fields, which the report procedures of src/Sql/ProjectReport.sql read.
-- User, Management, Assignee, Coordinator and Supervisor hold JSON arrays of user ids or role codes.
CREATE TABLE IF NOT EXISTS Projects (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    Name VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS Tasks (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Name VARCHAR(500) NULL,
    Type VARCHAR(50) NULL,
    Status INT NOT NULL,
    Priority INT NOT NULL,
    CreatedDate DATETIME(6) NOT NULL,
    User LONGTEXT NULL,
    Management LONGTEXT NULL,
    Assignee LONGTEXT NULL,
    Coordinator LONGTEXT NULL,
    Supervisor LONGTEXT NULL,
    KEY IX_Tasks_ApplicationId (ApplicationId, CreatedDate)
);

CREATE TABLE IF NOT EXISTS TaskMetadata (
    TaskId CHAR(36) NOT NULL,
    FieldName VARCHAR(200) NOT NULL,
    Value VARCHAR(500) NULL,
    ValueText VARCHAR(1000) NULL,
    PRIMARY KEY (TaskId, FieldName)
);
