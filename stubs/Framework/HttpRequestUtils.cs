// Stand-in for the maker's framework (GALREVAN.Framework.ApiUtils): reads the calling application
// from the request.
using Microsoft.AspNetCore.Http;

namespace GALREVAN.Framework.ApiUtils.Utils
{
    public static class HttpRequestUtils
    {
        /// <summary>
        /// The Guid in the "ApplicationId" header; null when it is missing or not a Guid.
        /// </summary>
        public static Guid? GetApplicationId(HttpRequest request)
        {
            return Guid.TryParse(request.Headers["ApplicationId"], out var applicationId) ? applicationId : null;
        }
    }
}
