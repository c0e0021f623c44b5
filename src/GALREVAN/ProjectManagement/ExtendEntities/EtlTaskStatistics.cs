namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Number of tasks per project and month.
    /// </summary>
    public class EtlTaskStatistics : BaseTaskStatisticsEntity
    {
        public int NumberTasks { get; set; }
    }
}
