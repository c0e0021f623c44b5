using GALREVAN.IntegratedProjectManagement.Business;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.DB;
using GALREVAN.ProjectManagement.Entities.Constants;
using GALREVAN.ProjectManagement.Entities.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.IntegratedProjectManagement.Tests
{
    /// <summary>
    /// Services joined as a web host joins them, on the MariaDB database of db/setup.sh. Each test
    /// uses its own application id, so the tests share that database.
    /// </summary>
    public static class TestHost
    {
        public const string ConnectionString = "Server=127.0.0.1;Database=ProjectManagement;User=pm;Password=pm";

        /// <summary>
        /// A setting given a null value is left out.
        /// </summary>
        public static IServiceProvider Build(params (string Key, string Value)[] settings)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory, WebRootPath = "wwwroot" });
            var configuration = new Dictionary<string, string>
            {
                ["ProjectMngDbSettings:ConnectionString"] = ConnectionString,
                ["Settings:Default:ProjectReportDbSettings:ConnectionString"] = ConnectionString,
            };
            foreach (var (key, value) in settings)
            {
                configuration.Remove(key);
                if (value != null)
                {
                    configuration[key] = value;
                }
            }
            builder.Configuration.AddInMemoryCollection(configuration);
            builder.Services.AddHttpContextAccessor();
            builder.Services.RegisterProjectManagementServiceComponents(builder.Configuration);
            builder.Services.RegisterExtendBusinessProjectManagementServiceComponents(builder.Configuration);
            return builder.Build().Services;
        }

        /// <summary>
        /// Stores a new project of the application with the given tasks (type Task unless set).
        /// </summary>
        public static async Task<Guid> AddProjectAsync(this IServiceProvider services, Guid applicationId, string name, params ProjectTask[] tasks)
        {
            using var scope = services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ProjectMngDbContext>();
            var project = new Project { Id = Guid.NewGuid(), ApplicationId = applicationId, Name = name };
            db.Projects.Add(project);
            foreach (var task in tasks)
            {
                task.Id = Guid.NewGuid();
                task.ApplicationId = applicationId;
                task.ProjectId = project.Id;
                task.Type ??= TaskType.Task;
            }
            db.Tasks.AddRange(tasks);
            await db.SaveChangesAsync();
            return project.Id;
        }

        public static async Task AddMetadataAsync(this IServiceProvider services, Guid taskId, string fieldName, string value, string valueText)
        {
            using var scope = services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ProjectMngDbContext>();
            await db.Database.ExecuteSqlInterpolatedAsync($"INSERT INTO TaskMetadata (TaskId, FieldName, Value, ValueText) VALUES ({taskId}, {fieldName}, {value}, {valueText})");
        }

        /// <summary>
        /// The service from a scope of its own, as one request or one job has.
        /// </summary>
        public static T Service<T>(this IServiceProvider services)
        {
            return services.CreateScope().ServiceProvider.GetRequiredService<T>();
        }
    }
}
