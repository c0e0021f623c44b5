// Stand-in for the core project-management module: the task search filter and the task it returns.
using GALREVAN.Framework.Common;

namespace GALREVAN.ProjectManagement.Models
{
    /// <summary>
    /// Each people filter matches the task whose list of the same name shares a value with it.
    /// </summary>
    public class TaskQueryModel : PaginationRequest
    {
        public List<string> UserObj { get; set; }
        public List<string> ManagementObj { get; set; }
        public List<string> AssigneeObj { get; set; }
        public List<string> CoordinatorObj { get; set; }
        public List<string> SupervisorObj { get; set; }
    }

    public class TaskViewModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
