-- The report tables that the statistics rebuilds replace per application and year, and the
-- procedures that count the tasks of stubs/Sql/ProjectManagement.sql for them. Every procedure
-- counts the application's tasks created in the given year, per project and month created;
-- a NULL taskType counts every type. Running this file again is harmless.

CREATE TABLE IF NOT EXISTS EtlTaskStatistics (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatistics_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatisticsByAssignee (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    ProjectName VARCHAR(500) NULL,
    AssigneeUnit VARCHAR(200) NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatisticsByAssignee_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatisticsByStatus (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    Status INT NOT NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatisticsByStatus_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatisticsByPriority (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    Priority INT NOT NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatisticsByPriority_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatusStatisticsByProject (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    Status INT NOT NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatusStatisticsByProject_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatisticsItHelpdeskByService (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    ServiceValues CHAR(36) NOT NULL,
    ServiceValueTexts VARCHAR(1000) NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatisticsItHelpdeskByService_ApplicationId_Year (ApplicationId, Year)
);

CREATE TABLE IF NOT EXISTS EtlTaskStatisticsItHelpdeskByType (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ApplicationId CHAR(36) NOT NULL,
    ProjectId CHAR(36) NOT NULL,
    Year INT NOT NULL,
    Month INT NOT NULL,
    TypeValues CHAR(36) NOT NULL,
    TypeValueTexts VARCHAR(1000) NULL,
    NumberTasks INT NOT NULL,
    KEY IX_EtlTaskStatisticsItHelpdeskByType_ApplicationId_Year (ApplicationId, Year)
);
CREATE OR REPLACE PROCEDURE TaskStatistics(IN applicationId CHAR(36), IN year INT, IN taskType VARCHAR(50))
SELECT UUID() AS Id, t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate) AS Year, MONTH(t.CreatedDate) AS Month, COUNT(*) AS NumberTasks
FROM Tasks t
WHERE t.ApplicationId = applicationId AND YEAR(t.CreatedDate) = year AND (taskType IS NULL OR t.Type = taskType)
GROUP BY t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate), MONTH(t.CreatedDate);

-- One row per assignee list (as JSON text); tasks without assignees are left out.
CREATE OR REPLACE PROCEDURE TaskStatisticsByAssignee(IN applicationId CHAR(36), IN year INT)
SELECT MONTH(t.CreatedDate) AS Month, YEAR(t.CreatedDate) AS Year, t.ProjectId, p.Name AS ProjectName, t.Assignee, COUNT(*) AS NumberTasks, t.ApplicationId
FROM Tasks t
LEFT JOIN Projects p ON p.Id = t.ProjectId
WHERE t.ApplicationId = applicationId AND YEAR(t.CreatedDate) = year AND JSON_LENGTH(t.Assignee) > 0
GROUP BY t.ApplicationId, t.ProjectId, p.Name, YEAR(t.CreatedDate), MONTH(t.CreatedDate), t.Assignee;

CREATE OR REPLACE PROCEDURE TaskStatusStatisticsByProject(IN applicationId CHAR(36), IN year INT, IN taskType VARCHAR(50))
SELECT UUID() AS Id, t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate) AS Year, MONTH(t.CreatedDate) AS Month, t.Status, COUNT(*) AS NumberTasks
FROM Tasks t
WHERE t.ApplicationId = applicationId AND YEAR(t.CreatedDate) = year AND (taskType IS NULL OR t.Type = taskType)
GROUP BY t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate), MONTH(t.CreatedDate), t.Status;

CREATE OR REPLACE PROCEDURE TaskStatisticsByStatus(IN applicationId CHAR(36), IN year INT)
CALL TaskStatusStatisticsByProject(applicationId, year, NULL);

CREATE OR REPLACE PROCEDURE TaskStatisticsByPriority(IN applicationId CHAR(36), IN year INT, IN taskType VARCHAR(50))
SELECT UUID() AS Id, t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate) AS Year, MONTH(t.CreatedDate) AS Month, t.Priority, COUNT(*) AS NumberTasks
FROM Tasks t
WHERE t.ApplicationId = applicationId AND YEAR(t.CreatedDate) = year AND (taskType IS NULL OR t.Type = taskType)
GROUP BY t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate), MONTH(t.CreatedDate), t.Priority;

-- One row per value (and value text) of the task metadata field metadataFieldName.
CREATE OR REPLACE PROCEDURE TaskStatisticsByMetadata(IN applicationId CHAR(36), IN year INT, IN taskType VARCHAR(50), IN metadataFieldName VARCHAR(200))
SELECT t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate) AS Year, MONTH(t.CreatedDate) AS Month,
       m.Value AS MetadataFieldValues, m.ValueText AS MetadataFieldValueTexts, COUNT(*) AS NumberTasks
FROM Tasks t
JOIN TaskMetadata m ON m.TaskId = t.Id AND m.FieldName = metadataFieldName
WHERE t.ApplicationId = applicationId AND YEAR(t.CreatedDate) = year AND (taskType IS NULL OR t.Type = taskType)
GROUP BY t.ApplicationId, t.ProjectId, YEAR(t.CreatedDate), MONTH(t.CreatedDate), m.Value, m.ValueText;

CREATE OR REPLACE PROCEDURE TaskStatisticsByMetadataField(IN applicationId CHAR(36), IN year INT, IN metadataFieldName VARCHAR(200))
CALL TaskStatisticsByMetadata(applicationId, year, NULL, metadataFieldName);
