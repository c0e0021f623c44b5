using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Report filter that adds an assignee list.
    /// </summary>
    public class TaskStatisticsByAssigneeQueryModel : BaseTaskStatisticQueryModel
    {
        /// <summary>
        /// Danh sách lọc theo người xử lý
        /// </summary>
        public List<string> AssigneeObj { get; set; }
    }
}
