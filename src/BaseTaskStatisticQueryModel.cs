using GALREVAN.Framework.Common;
using System.Collections.Generic;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Shared filters and paging settings for the statistics reports.
    /// </summary>
    public class BaseTaskStatisticQueryModel : PaginationRequest
    {
        /// <summary>
        /// Danh sách lọc theo project
        /// </summary>
        public List<string> ProjectIds { get; set; }
        /// <summary>
        /// Lọc task tạo trong năm
        /// </summary>
        public int? Year { get; set; }
        /// <summary>
        /// Lọc task tạo trong tháng
        /// </summary>
        public int? Month { get; set; }
        /// <summary>
        /// Loại công việc
        /// </summary>
        public string TaskType { get; set; }
    }
}
