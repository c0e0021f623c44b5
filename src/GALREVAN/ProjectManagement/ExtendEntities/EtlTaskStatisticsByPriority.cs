namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Number of tasks per project, month and priority.
    /// </summary>
    public class EtlTaskStatisticsByPriority : BaseTaskStatisticsEntity
    {
        public int Priority { get; set; }
        public int NumberTasks { get; set; }
    }
}
