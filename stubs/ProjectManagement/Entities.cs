// Stand-in for the core project-management module: the task and project entities, the task statuses
// and task types. The people lists of a task are JSON arrays of user ids or role codes.
namespace GALREVAN.ProjectManagement.Entities.Enums
{
    public enum PmStatusEnums
    {
        NOT_START,
        ON_WORKING,
        PAUSED,
        COMPLETED,
        CANCEL
    }
}

namespace GALREVAN.ProjectManagement.Entities.Constants
{
    public static class TaskType
    {
        public const string Task = "Task";
        public const string Subtask = "Subtask";
    }
}

namespace GALREVAN.ProjectManagement.Entities.Models
{
    public class Project
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public string Name { get; set; }
    }

    public class ProjectTask
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid ProjectId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int Status { get; set; }
        public int Priority { get; set; }
        public DateTime CreatedDate { get; set; }
        public string User { get; set; }
        public string Management { get; set; }
        public string Assignee { get; set; }
        public string Coordinator { get; set; }
        public string Supervisor { get; set; }
    }
}
