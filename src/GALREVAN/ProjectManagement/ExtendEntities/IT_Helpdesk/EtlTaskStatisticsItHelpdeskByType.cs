using System;

namespace GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk
{
    /// <summary>
    /// Number of helpdesk tasks per project, month and value of the "Type" metadata field.
    /// </summary>
    public class EtlTaskStatisticsItHelpdeskByType : BaseTaskStatisticsEntity
    {
        public Guid TypeValues { get; set; }
        public string TypeValueTexts { get; set; }
        public int NumberTasks { get; set; }
    }
}
