using System;

namespace GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk
{
    /// <summary>
    /// Number of helpdesk tasks per project, month and value of the "Service" metadata field.
    /// </summary>
    public class EtlTaskStatisticsItHelpdeskByService : BaseTaskStatisticsEntity
    {
        public Guid ServiceValues { get; set; }
        public string ServiceValueTexts { get; set; }
        public int NumberTasks { get; set; }
    }
}
