// Stand-in for the maker's framework (GALREVAN.Framework.Common): paging models and the Guid helpers
// that the extension calls.
using System.Security.Cryptography;
using System.Text;

namespace GALREVAN.Framework.Common
{
    public class PaginationRequest
    {
        /// <summary>
        /// Page number, from 1.
        /// </summary>
        public int? CurrentPage { get; set; }
        public int? PageSize { get; set; }
        /// <summary>
        /// Dynamic LINQ order, e.g. "NumberTasks desc, Month"; blank keeps the query's own order.
        /// </summary>
        public string Sort { get; set; }
    }

    public class Pagination<T>
    {
        public IEnumerable<T> Content { get; set; }
        public int TotalRecords { get; set; }
    }

    public static class Utils
    {
        public static bool IsGuid(this string value)
        {
            return Guid.TryParse(value, out _);
        }
    }

    public static class GuidUtils
    {
        /// <summary>
        /// The same text always gives the same Guid: the MD5 hash of its UTF-8 bytes.
        /// </summary>
        public static Guid GenerateGuidFromString(this string value)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(value)));
        }
    }
}
