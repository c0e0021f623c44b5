// Stand-in for the maker's framework (GALREVAN.Framework.Configuration): typed settings, kept per
// key under "Settings:{key}:{type name}".
using Microsoft.Extensions.Configuration;

namespace GALREVAN.Framework.Configuration
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Binds section Settings:{key}:{typeof(T).Name}; null when it is absent.
        /// </summary>
        public static T GetSetting<T>(this IConfiguration configuration, string key)
        {
            return configuration.GetSection($"Settings:{key}:{typeof(T).Name}").Get<T>();
        }

        public static T GetDefaultSetting<T>(this IConfiguration configuration)
        {
            return configuration.GetSetting<T>("Default");
        }
    }
}
