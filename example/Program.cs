// The host's part for the statistics extension: Hangfire runs the rebuild jobs, then the reports,
// the exports and, with a user id, the task search are printed.
using GALREVAN.Identity.Common;
using GALREVAN.IntegratedProjectManagement.Business;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.ExtendBusiness.Statistics;
using GALREVAN.ProjectManagement.Models;
using Hangfire;
using Hangfire.States;
using Hangfire.Storage;
using Newtonsoft.Json;

// The application id must parse as a Guid and the year as an int, or the usage line is printed and
// the program ends before any host is built; a third argument is optional and is read only after
// the exports.
if (args.Length < 2 || !Guid.TryParse(args[0], out var applicationId) || !int.TryParse(args[1], out var year))
{
    Console.WriteLine("usage: dotnet run --project example -- <applicationId> <year> [userId]");
    return;
}

// With ContentRootPath set to AppContext.BaseDirectory, appsettings files are looked up next to
// the built program rather than in the working directory.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory, WebRootPath = "wwwroot" });
// Port 0 makes the operating system pick a free loopback port.
builder.WebHost.UseUrls("http://127.0.0.1:0");
builder.Services.AddHttpContextAccessor();
// A failed job stays failed, so that its state is the one printed.
builder.Services.AddHangfire(x => x.UseInMemoryStorage().UseFilter(new AutomaticRetryAttribute { Attempts = 0 }));
builder.Services.AddHangfireServer();
builder.Services.RegisterProjectManagementServiceComponents(builder.Configuration);
builder.Services.RegisterExtendBusinessProjectManagementServiceComponents(builder.Configuration);
var app = builder.Build();
// StartAsync also starts the hosted Hangfire server; the enqueued jobs below are only processed
// while it runs, and WaitAsync would otherwise poll forever.
await app.StartAsync();

var jobs = app.Services.GetRequiredService<IBackgroundJobClient>();
var storage = app.Services.GetRequiredService<JobStorage>();
// Polls the job's state every 200 ms until it is Succeeded, Failed or Deleted, then prints the
// name, that state and its reason. There is no timeout. A null state counts as not final, so the
// loop keeps polling.
async Task WaitAsync(string name, string jobId)
{
    using var connection = storage.GetConnection();
    var finalStates = new[] { SucceededState.StateName, FailedState.StateName, DeletedState.StateName };
    StateData state;
    while (!finalStates.Contains((state = connection.GetStateData(jobId))?.Name))
    {
        await Task.Delay(200);
    }
    // state is not null here, since the loop only ends once its name is one of the final states.
    Console.WriteLine($"{name}: {state.Name} {state.Reason}");
}
// Each job is enqueued only after the previous one reached a final state, so the three rebuilds
// never overlap. The reports below are read only after all three have ended, whether they
// succeeded or failed.
await WaitAsync("JobInsertDataTaskStatistics", jobs.Enqueue<TaskStatisticsService>(x => x.JobInsertDataTaskStatistics(applicationId, year)));
await WaitAsync("JobInsertDataTaskStatisticsInsight", jobs.Enqueue<TaskStatisticsService>(x => x.JobInsertDataTaskStatisticsInsight(applicationId, year)));
await WaitAsync("JobInsertDataTaskStatisticsItHelpdesk", jobs.Enqueue<TaskStatisticsItHelpdeskService>(x => x.JobInsertDataTaskStatisticsItHelpdesk(applicationId, year, true)));

// Scoped services, such as contexts added with AddDbContext, are resolved from this scope rather
// than from the root provider. The scope is disposed when the program ends.
using var scope = app.Services.CreateScope();
var services = scope.ServiceProvider;
void Print(string name, object value) => Console.WriteLine($"{name}: {JsonConvert.SerializeObject(value)}");
// Page 1 with up to 20 rows of the given year, shared by the reports that take this model type.
var query = new TaskStatisticsQueryModel { CurrentPage = 1, PageSize = 20, Year = year };
var statistics = services.GetRequiredService<ITaskStatisticsService>();
var helpdesk = services.GetRequiredService<ITaskStatisticsItHelpdeskService>();
Print("TaskStatistics", await statistics.GetAllTaskStatistics(applicationId, query));
Print("TaskStatisticsByPriority", await statistics.GetAllTaskStatisticsByPriority(applicationId, query));
Print("TaskStatusStatisticsByProject", await statistics.GetAllTaskStatusStatisticsByProject(applicationId, query));
// Both models serve twice: once for the printed report and again for its export below.
var byAssignee = new TaskStatisticsByAssigneeQueryModel { CurrentPage = 1, PageSize = 20, Year = year };
var byStatus = new TaskStatisticsByStatusQueryModel { CurrentPage = 1, PageSize = 20, Year = year };
Print("TaskStatisticsByAssignee", await services.GetRequiredService<IEtlTaskStatisticsByAssigneeService>().GetAllTaskStatisticsByAssignee(applicationId, byAssignee));
Print("TaskStatisticsByStatus", await services.GetRequiredService<IEtlTaskStatisticsByStatusService>().GetAllTaskStatisticsByStatus(applicationId, byStatus));
Print("TaskStatisticsItHelpdeskByService", await helpdesk.GetAllTaskStatisticsItHelpdeskByService(applicationId, query));
Print("TaskStatisticsItHelpdeskByType", await helpdesk.GetAllTaskStatisticsItHelpdeskByType(applicationId, query));
Print("TaskStatisticsByMetadataField(Service)", await statistics.SelectDataTaskStatisticsByMetadataField<EtlTaskStatisticsByMetadataModel>(applicationId, year, "Service"));

var export = services.GetRequiredService<ITaskStatisticsExportService>();
// The export result is turned into bytes with ToArray. The file goes to the working directory and
// replaces any file of that name.
await File.WriteAllBytesAsync("by-assignee.xlsx", (await export.GetAllTaskStatisticsByAssignee(applicationId, byAssignee)).ToArray());
await File.WriteAllBytesAsync("by-status.xlsx", (await export.GetAllTaskStatisticsByStatus(applicationId, byStatus)).ToArray());
Console.WriteLine($"Exports written: {Path.GetFullPath("by-assignee.xlsx")}, {Path.GetFullPath("by-status.xlsx")}");

if (args.Length > 2)
{
    // Guid.Parse throws a FormatException on a third argument that is not a Guid, after the
    // reports and exports are already written.
    var userId = Guid.Parse(args[2]);
    // The user id goes into AssigneeObj as Guid.ToString() text, the lower-case form with hyphens.
    var tasks = await services.GetRequiredService<ITaskService>().GetAllAsync(applicationId,
        new TaskQueryModel { CurrentPage = 1, PageSize = 20, AssigneeObj = new List<string> { userId.ToString() } }, RequestUserUtils.CreateRequestUser(applicationId, userId));
    Print($"Tasks assigned to {userId} or to the user's roles", tasks);
}
// Stops the Hangfire server and the web host started above.
await app.StopAsync();
