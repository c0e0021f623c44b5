// Stand-in for the maker's identity module (user management): the request user and the roles of a
// user, read from configuration "UserRoles:{userId}" (an array of role codes).
using GALREVAN.Identity.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GALREVAN.Identity.Common
{
    public class RequestUser
    {
        public Guid ApplicationId { get; set; }
        public Guid UserId { get; set; }
    }

    public static class RequestUserUtils
    {
        public static RequestUser CreateRequestUser(Guid applicationId, Guid userId)
        {
            return new RequestUser { ApplicationId = applicationId, UserId = userId };
        }
    }
}

namespace GALREVAN.Identity.Business
{
    public class RoleModel
    {
        public string Code { get; set; }
    }

    public interface IRoleService
    {
        Task<List<RoleModel>> ListRolesOfAnUserAsync(Guid applicationId, RequestUser actor);
    }

    public class RoleService : IRoleService
    {
        private readonly IConfiguration _configuration;

        public RoleService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<List<RoleModel>> ListRolesOfAnUserAsync(Guid applicationId, RequestUser actor)
        {
            var codes = _configuration.GetSection($"UserRoles:{actor.UserId}").Get<List<string>>() ?? new List<string>();
            return Task.FromResult(codes.Select(code => new RoleModel { Code = code }).ToList());
        }
    }

    public static class UserManagementServiceCollectionExtensions
    {
        public static IServiceCollection RegisterUserManagementServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddScoped<IRoleService>(_ => new RoleService(configuration));
            return services;
        }
    }
}
