// Stand-in for the maker's framework (GALREVAN.Framework.DB.Extensions): paging of an EF query.
using GALREVAN.Framework.Common;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;

namespace GALREVAN.Framework.DB.Extensions
{
    public static class PagingExtensions
    {
        /// <summary>
        /// Counts every row, then returns page currentPage (from 1) ordered by sort when it is not
        /// blank.
        /// </summary>
        public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            var totalRecords = await query.CountAsync();
            if (!string.IsNullOrWhiteSpace(sort))
            {
                query = query.OrderBy(sort);
            }
            var content = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync();
            return new Pagination<T> { Content = content, TotalRecords = totalRecords };
        }
    }
}
