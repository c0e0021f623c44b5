/*
 * Extends the task listing so that each person filter also matches the roles of the people named
 * in it. GetAllAsync rewrites the five user lists on the query model in place, each through
 * TransformQueryUser, and then hands the changed model to the base listing.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Common;
using GALREVAN.ProjectManagement.Business;
using GALREVAN.ProjectManagement.Entities.Models;
using GALREVAN.ProjectManagement.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.IntegratedProjectManagement.Business
{
    public class ExtendTaskService : TaskService, ITaskService
    {
        private readonly IRoleService _roleService;      
        public ExtendTaskService(IProjectRepository projectRepository,
            ITaskRepository taskRepository,
            ITaskRelationRepository taskRelationRepository,
            IEnumerable<ITaskBeforeSaveInterceptor> taskBeforeSaveInterceptors,
            IEnumerable<ITaskAfterSavedInterceptor> taskAfterSavedInterceptors,
            IEnumerable<ITaskAfterDeletedInterceptor> taskAfterDeleteInterceptors,
            IPermissionValidator permissionValidation,
            ITaskModelFactory taskModelFactory,
            ITaskRelationModelFactory taskRelationModelFactory,
            Microsoft.Extensions.Logging.ILogger<TaskService> logger,
            IRoleService roleService) : base(projectRepository, taskRepository, taskRelationRepository, taskBeforeSaveInterceptors, taskAfterSavedInterceptors, taskAfterDeleteInterceptors, permissionValidation, taskModelFactory, taskRelationModelFactory, logger)
        {
            _roleService = roleService;
        }
        public override async Task<Pagination<TaskViewModel>> GetAllAsync(Guid applicationId, TaskQueryModel q, RequestUser actor)
        {
            // Each list is replaced on the caller's own model, so the caller sees the expanded
            // lists after this call returns.
            q.UserObj = await TransformQueryUser(applicationId, q.UserObj);
            q.ManagementObj = await TransformQueryUser(applicationId, q.ManagementObj);
            q.AssigneeObj = await TransformQueryUser(applicationId, q.AssigneeObj);
            q.CoordinatorObj = await TransformQueryUser(applicationId, q.CoordinatorObj);
            q.SupervisorObj = await TransformQueryUser(applicationId, q.SupervisorObj);
            return await base.GetAllAsync(applicationId, q, actor);
        }
        private async Task<List<string>> TransformQueryUser(Guid applicationId, List<string> query)
        {
            if(query!= null && query.Any())
            {
                // Only entries that parse as GUIDs are taken as user ids. Other entries stay in
                // the list but bring in no roles, and a null or empty list is returned as is.
                var userIds = query.Where(x => x.IsGuid());
                if(userIds.Any())
                {
                    //Add role vào query
                    var userRoleCodes = new List<string>();
                    foreach (var item in userIds)
                    {
                        var actor = RequestUserUtils.CreateRequestUser(applicationId, Guid.Parse(item));
                        // One role lookup runs per user id, one after another, using a request
                        // user built for that id.
                        var userRoles = await _roleService.ListRolesOfAnUserAsync(applicationId, actor);
                        userRoleCodes.AddRange(userRoles.Select(x => x.Code));
                    }
                    // Union keeps the original entries first and drops duplicates. For example,
                    // [u1, "x"], with u1 holding roles R1 and R1, gives [u1, "x", R1].
                    query = query.Union(userRoleCodes).ToList();
                }
            }
            return query;
        }

    }
}
