namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Number of tasks per project, month and status, for one task type.
    /// </summary>
    public class EtlTaskStatusStatisticsByProject : BaseTaskStatisticsEntity
    {
        public int Status { get; set; }
        public int NumberTasks { get; set; }
    }
}
