/*
 * Registers the project report database context and the task statistics services with the
 * dependency injection container. If the default ProjectReportDbSettings has a non-blank
 * connection string, the context is added per scope and can switch to a connection for the current
 * application. Otherwise a pooled context is built from the ProjectReportDbSettings section. The
 * Spire license key is then set, the statistics services are added as scoped, and user management
 * services are registered last.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.Framework.Configuration;
using GALREVAN.Identity.Business;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.ExtendBusiness.Statistics;
using GALREVAN.ProjectManagement.ExtendDB;

namespace GALREVAN.IntegratedProjectManagement.Business
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterExtendBusinessProjectManagementServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            var pmReportServiceDbSetting = configuration.GetDefaultSetting<ProjectReportDbSettings>();
            // A missing default setting and a blank connection string both lead to the pooled
            // branch below, so switching per application is only possible when a usable default is
            // configured.
            if (pmReportServiceDbSetting != null && !string.IsNullOrWhiteSpace(pmReportServiceDbSetting.ConnectionString))
            {
                // The options lambda runs for each scope, so the connection is picked from the
                // request that scope serves.
                services.AddDbContext<ProjectReportDbContext>((serviceProvider, optionsBuilder) =>
                {
                    // The default connection stays in use when there is no accessor, no current
                    // request, no application id in the request, or no setting for that id. For
                    // example, a scope with no HttpContext gets the default.
                    var connectionString = pmReportServiceDbSetting.ConnectionString;
                    var httpContextAccessor = serviceProvider.GetService<Microsoft.AspNetCore.Http.IHttpContextAccessor>();
                    if (httpContextAccessor != null)
                    {
                        if (httpContextAccessor.HttpContext?.Request != null)
                        {
                            var applicationId = GALREVAN.Framework.ApiUtils.Utils.HttpRequestUtils.GetApplicationId(httpContextAccessor.HttpContext.Request);
                            if (applicationId != null)
                            {
                                // Settings are looked up by the application id's string form, so
                                // each application can send its reports to its own database.
                                var dbSetting = configuration.GetSetting<ProjectReportDbSettings>(applicationId.ToString());
                                if (dbSetting != null)
                                {
                                    connectionString = dbSetting.ConnectionString;
                                }
                            }
                        }
                    }
                    optionsBuilder.UseSqlServer(connectionString);
                });
            }
            else
            {
                var dbSettings = configuration.GetSection("ProjectReportDbSettings").Get<ProjectReportDbSettings>();
                // Pooled contexts share one options instance, so every request in this branch uses
                // this single connection string.
                services.AddDbContextPool<ProjectReportDbContext>(x => x.UseSqlServer(dbSettings.ConnectionString));
            }


            Spire.License.LicenseProvider.SetLicenseKey("YOUR_SPIRE_LICENSE_KEY");

            // Each statistics service is scoped, which gives one instance per DI scope, the same
            // lifetime as the report context registered above.
            services.AddScoped<ITaskService, ExtendTaskService>();
            services.AddScoped<ITaskStatisticsService, TaskStatisticsService>();
            services.AddScoped<IEtlTaskStatisticsByAssigneeService, EtlTaskStatisticsByAssigneeService>();
            services.AddScoped<IEtlTaskStatisticsByStatusService, EtlTaskStatisticsByStatusService>();
            services.AddScoped<ITaskStatisticsExportService, TaskStatisticsExportService>();
            services.AddScoped<IEtlTaskStatisticsService, EtlTaskStatisticsService>();
            services.AddScoped<IEtlTaskStatisticsByPriorityService, EtlTaskStatisticsByPriorityService>();
            services.AddScoped<IEtlTaskStatusStatisticsByProjectService, EtlTaskStatusStatisticsByProjectService>();
            services.AddScoped<IEtlTaskStatisticsItHelpdeskByServiceService, EtlTaskStatisticsItHelpdeskByServiceService>();
            services.AddScoped<IEtlTaskStatisticsItHelpdeskByTypeService, EtlTaskStatisticsItHelpdeskByTypeService>();
            services.AddScoped<ITaskStatisticsItHelpdeskService, TaskStatisticsItHelpdeskService>();

            services.RegisterUserManagementServices(configuration);
            return services;
        }
    }
}
