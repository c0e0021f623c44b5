/*
 * Tests task search through ITaskService, which the container resolves to ExtendTaskService. The
 * user's roles come from configuration, and a user id in an assignee or supervisor filter also
 * matches tasks listed under that user's roles. SearchAsync always asks for the first page of ten
 * and returns the names sorted, so results compare independently of order.
 */
using GALREVAN.IntegratedProjectManagement.Business;
using GALREVAN.Identity.Common;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.Entities.Models;
using GALREVAN.ProjectManagement.Models;
using Xunit;

namespace GALREVAN.IntegratedProjectManagement.Tests
{
    public class TaskSearchTests
    {
        private readonly Guid _applicationId = Guid.NewGuid();
        private readonly Guid _userId = Guid.NewGuid();
        private readonly IServiceProvider _services;

        public TaskSearchTests()
        {
            // The indexed keys give the user the roles TEAM_LEAD and REVIEWER.
            _services = TestHost.Build(($"UserRoles:{_userId}:0", "TEAM_LEAD"), ($"UserRoles:{_userId}:1", "REVIEWER"));
        }

        private async Task<string[]> SearchAsync(TaskQueryModel query)
        {
            var taskService = _services.Service<ITaskService>();
            // Asserting the type makes sure the role-aware search, not the base service, is the
            // one under test.
            Assert.IsType<ExtendTaskService>(taskService);
            query.CurrentPage = 1;
            query.PageSize = 10;
            var result = await taskService.GetAllAsync(_applicationId, query, RequestUserUtils.CreateRequestUser(_applicationId, _userId));
            return result.Content.Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        [Fact]
        public async Task GetAllAsync_finds_the_tasks_of_the_user_and_of_the_user_s_roles()
        {
            var user = $"[\"{_userId}\"]";
            // "text" has the user only as supervisor, so an assignee filter with the user's id
            // leaves it out.
            await _services.AddProjectAsync(_applicationId, "Alpha",
                new ProjectTask { Name = "user", Assignee = user, CreatedDate = DateTime.Now },
                new ProjectTask { Name = "role", Assignee = "[\"TEAM_LEAD\"]", CreatedDate = DateTime.Now },
                new ProjectTask { Name = "other", Assignee = $"[\"{Guid.NewGuid()}\"]", CreatedDate = DateTime.Now },
                new ProjectTask { Name = "text", Assignee = "[\"Tổ 1\"]", Supervisor = user, CreatedDate = DateTime.Now });

            // The user's id matches "user" directly and "role" through TEAM_LEAD; "other" has an
            // unrelated id.
            Assert.Equal(new[] { "role", "user" }, await SearchAsync(new TaskQueryModel { AssigneeObj = new List<string> { _userId.ToString() } }));
            // Entries that are not user ids stay as they are.
            Assert.Equal(new[] { "role", "text", "user" }, await SearchAsync(new TaskQueryModel { AssigneeObj = new List<string> { _userId.ToString(), "Tổ 1" } }));
        }

        [Fact]
        public async Task GetAllAsync_matches_each_filter_against_its_own_list_and_an_empty_filter_against_none()
        {
            await _services.AddProjectAsync(_applicationId, "Alpha",
                new ProjectTask { Name = "assigned", Assignee = $"[\"{_userId}\"]", CreatedDate = DateTime.Now },
                new ProjectTask { Name = "supervised", Supervisor = "[\"REVIEWER\"]", CreatedDate = DateTime.Now },
                new ProjectTask { Name = "both", Assignee = "[\"TEAM_LEAD\"]", Supervisor = $"[\"{_userId}\"]", CreatedDate = DateTime.Now });

            // "supervised" matches through REVIEWER and "both" through the user's id, while
            // "assigned" has no supervisor.
            Assert.Equal(new[] { "both", "supervised" }, await SearchAsync(new TaskQueryModel { SupervisorObj = new List<string> { _userId.ToString() } }));
            // Only "both" matches both lists, and the empty UserObj list removes nothing.
            Assert.Equal(new[] { "both" }, await SearchAsync(new TaskQueryModel
            {
                AssigneeObj = new List<string> { _userId.ToString() },
                SupervisorObj = new List<string> { _userId.ToString() },
                UserObj = new List<string>()
            }));
            // With no filters, every task of the application is returned.
            Assert.Equal(new[] { "assigned", "both", "supervised" }, await SearchAsync(new TaskQueryModel()));
        }
    }
}
