// Stand-in for the core project-management module: its database context (stubs/Sql/ProjectManagement.sql).
using GALREVAN.ProjectManagement.Entities.Models;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.ProjectManagement.DB
{
    public class ProjectMngDbContext : DbContext
    {
        public ProjectMngDbContext(DbContextOptions<ProjectMngDbContext> options) : base(options)
        {
        }

        public DbSet<Project> Projects { get; set; }
        public DbSet<ProjectTask> Tasks { get; set; }
    }
}
