using System;

namespace GALREVAN.ProjectManagement.ExtendEntities
{
    /// <summary>
    /// Columns shared by every statistics report row: one application, project, year and month.
    /// </summary>
    public class BaseTaskStatisticsEntity
    {
        public Guid Id { get; set; }
        public Guid ApplicationId { get; set; }
        public Guid ProjectId { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
    }
}
