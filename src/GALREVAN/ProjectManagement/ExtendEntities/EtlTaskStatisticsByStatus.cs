namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Number of tasks per project, month and status.
    /// </summary>
    public class EtlTaskStatisticsByStatus : BaseTaskStatisticsEntity
    {
        public int Status { get; set; }
        public int NumberTasks { get; set; }
    }
}
