/*
 * Entity Framework Core context for the seven report tables, one DbSet per report entity. It is
 * built from typed options, so the provider and connection string come from where the context is
 * registered. The rebuild jobs and the report services both reach the tables through it.
 */
using GALREVAN.ProjectManagement.ExtendEntities;
using GALREVAN.ProjectManagement.ExtendEntities.IT_Helpdesk;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.ProjectManagement.ExtendDB
{
    /// <summary>
    /// The report tables that the statistics rebuilds fill (src/Sql/ProjectReport.sql).
    /// </summary>
    public class ProjectReportDbContext : DbContext
    {
        public ProjectReportDbContext(DbContextOptions<ProjectReportDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// Each entity's key is the Id inherited from BaseTaskStatisticsEntity, found by EF
        /// convention since no model configuration is given here.
        /// </summary>
        public DbSet<EtlTaskStatistics> EtlTaskStatistics { get; set; }
        public DbSet<EtlTaskStatisticsByAssignee> EtlTaskStatisticsByAssignee { get; set; }
        public DbSet<EtlTaskStatisticsByStatus> EtlTaskStatisticsByStatus { get; set; }
        public DbSet<EtlTaskStatisticsByPriority> EtlTaskStatisticsByPriority { get; set; }
        public DbSet<EtlTaskStatusStatisticsByProject> EtlTaskStatusStatisticsByProject { get; set; }
        public DbSet<EtlTaskStatisticsItHelpdeskByService> EtlTaskStatisticsItHelpdeskByService { get; set; }
        public DbSet<EtlTaskStatisticsItHelpdeskByType> EtlTaskStatisticsItHelpdeskByType { get; set; }
    }
}
