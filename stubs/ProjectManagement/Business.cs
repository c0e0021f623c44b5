// Stand-in for the core project-management module that the extension plugs into: its repositories,
// the task model factory and the task service with its paged search, and their registration.
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Common;
using GALREVAN.ProjectManagement.DB;
using GALREVAN.ProjectManagement.Entities.Models;
using GALREVAN.ProjectManagement.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace GALREVAN.ProjectManagement.Business
{
    public interface IProjectRepository
    {
        Task<List<Project>> ListAllAsync(Guid applicationId);
    }

    public interface ITaskRepository
    {
        Task<List<ProjectTask>> ListAllAsync(Guid applicationId);
    }

    public interface ITaskRelationRepository { }
    public interface ITaskRelationModelFactory { }
    public interface ITaskBeforeSaveInterceptor { }
    public interface ITaskAfterSavedInterceptor { }
    public interface ITaskAfterDeletedInterceptor { }

    public interface ITaskModelFactory
    {
        TaskViewModel Create(ProjectTask task);
    }

    public interface ITaskService
    {
        Task<Pagination<TaskViewModel>> GetAllAsync(Guid applicationId, TaskQueryModel q, RequestUser actor);
    }

    public class ProjectRepository : IProjectRepository
    {
        private readonly ProjectMngDbContext _dbContext;

        public ProjectRepository(ProjectMngDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<List<Project>> ListAllAsync(Guid applicationId)
        {
            return _dbContext.Projects.Where(x => x.ApplicationId == applicationId).ToListAsync();
        }
    }

    public class TaskRepository : ITaskRepository
    {
        private readonly ProjectMngDbContext _dbContext;

        public TaskRepository(ProjectMngDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<List<ProjectTask>> ListAllAsync(Guid applicationId)
        {
            return _dbContext.Tasks.Where(x => x.ApplicationId == applicationId).ToListAsync();
        }
    }

    public class TaskRelationRepository : ITaskRelationRepository { }
    public class TaskRelationModelFactory : ITaskRelationModelFactory { }

    public class TaskModelFactory : ITaskModelFactory
    {
        public TaskViewModel Create(ProjectTask task)
        {
            return new TaskViewModel { Id = task.Id, Name = task.Name };
        }
    }

    public class TaskService : ITaskService
    {
        private readonly ITaskRepository _taskRepository;
        private readonly ITaskModelFactory _taskModelFactory;

        public TaskService(IProjectRepository projectRepository,
            ITaskRepository taskRepository,
            ITaskRelationRepository taskRelationRepository,
            IEnumerable<ITaskBeforeSaveInterceptor> taskBeforeSaveInterceptors,
            IEnumerable<ITaskAfterSavedInterceptor> taskAfterSavedInterceptors,
            IEnumerable<ITaskAfterDeletedInterceptor> taskAfterDeleteInterceptors,
            IPermissionValidator permissionValidation,
            ITaskModelFactory taskModelFactory,
            ITaskRelationModelFactory taskRelationModelFactory,
            ILogger<TaskService> logger)
        {
            _taskRepository = taskRepository;
            _taskModelFactory = taskModelFactory;
        }

        /// <summary>
        /// The application's tasks, newest first, whose people lists share a value with every
        /// non-empty filter; CurrentPage (from 1) and PageSize must be set.
        /// </summary>
        public virtual async Task<Pagination<TaskViewModel>> GetAllAsync(Guid applicationId, TaskQueryModel q, RequestUser actor)
        {
            var tasks = (await _taskRepository.ListAllAsync(applicationId))
                .Where(x => Matches(x.User, q.UserObj) && Matches(x.Management, q.ManagementObj) && Matches(x.Assignee, q.AssigneeObj)
                    && Matches(x.Coordinator, q.CoordinatorObj) && Matches(x.Supervisor, q.SupervisorObj))
                .OrderByDescending(x => x.CreatedDate)
                .ToList();
            return new Pagination<TaskViewModel>
            {
                Content = tasks.Skip((q.CurrentPage.Value - 1) * q.PageSize.Value).Take(q.PageSize.Value).Select(_taskModelFactory.Create).ToList(),
                TotalRecords = tasks.Count
            };
        }

        private static bool Matches(string people, List<string> filter)
        {
            if (filter == null || !filter.Any())
            {
                return true;
            }
            return !string.IsNullOrWhiteSpace(people) && JsonConvert.DeserializeObject<List<string>>(people).Intersect(filter).Any();
        }
    }

    public static class ProjectManagementServiceCollectionExtensions
    {
        public static IServiceCollection RegisterProjectManagementServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddDbContext<ProjectMngDbContext>(x => x.UseSqlServer(configuration["ProjectMngDbSettings:ConnectionString"]));
            services.AddScoped<IProjectRepository, ProjectRepository>();
            services.AddScoped<ITaskRepository, TaskRepository>();
            services.AddScoped<ITaskRelationRepository, TaskRelationRepository>();
            services.AddScoped<ITaskModelFactory, TaskModelFactory>();
            services.AddScoped<ITaskRelationModelFactory, TaskRelationModelFactory>();
            services.AddScoped<IPermissionValidator, PermissionValidator>();
            services.AddScoped<ITaskService, TaskService>();
            return services;
        }
    }
}
