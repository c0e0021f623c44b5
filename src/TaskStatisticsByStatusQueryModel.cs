using GALREVAN.ProjectManagement.Entities.Enums;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Report filter that adds a list of statuses.
    /// </summary>
    public class TaskStatisticsByStatusQueryModel : BaseTaskStatisticQueryModel
    {
        /// <summary>
        /// Danh sách lọc theo Status
        /// </summary>
        public List<PmStatusEnums> StatusObj { get; set; }
    }
}
