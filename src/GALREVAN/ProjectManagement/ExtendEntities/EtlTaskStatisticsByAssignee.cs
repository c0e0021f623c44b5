namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Number of tasks per project, month and assignee unit.
    /// </summary>
    public class EtlTaskStatisticsByAssignee : BaseTaskStatisticsEntity
    {
        public string ProjectName { get; set; }
        public string AssigneeUnit { get; set; }
        public int NumberTasks { get; set; }
    }
}
