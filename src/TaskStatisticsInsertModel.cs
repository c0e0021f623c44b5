using GALREVAN.ProjectManagement.ExtendEntities;

namespace GALREVAN.ProjectManagement.ExtendBusiness.Statistics
{
    /// <summary>
    /// Year, month and task type to compute statistics for.
    /// </summary>
    public class TaskStatisticsInsertModel
    {
        /// <summary>
        /// Thống kê công việc tạo trong năm
        /// </summary>
        public int? Year { get; set; }
        /// <summary>
        /// Thống kê công việc tạo trong tháng
        /// </summary>
        public int? Month { get; set; }
        /// <summary>
        /// Loại công việc
        /// </summary>
        public string TaskType { get; set; }
    }
}
