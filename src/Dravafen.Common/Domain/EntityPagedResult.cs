/*
 * Paged casts the inherited Entity back to the page it was built with, and TotalCount reads that
 * page's total. TotalCount gives 0 when the page is null, as in Failed, which returns a failed
 * result holding the exception's message.
 */
using System;
using Dravafen.Common.Collections.Pagination;

namespace Dravafen.Common.Domain
{
    /// <summary>
    /// One page of entities and the count of all that matched.
    /// </summary>
    public class EntityPagedResult<T> : EntitySetResult<T>
    {
        public EntityPagedResult(IPagedList<T> page, bool success) : base(page, success)
        {
        }

        public IPagedList<T> Paged
        {
            get { return (IPagedList<T>)Entity; }
        }

        public int TotalCount
        {
            get { return Paged == null ? 0 : Paged.TotalCount; }
        }

        public new static EntityPagedResult<T> Failed(Exception exception)
        {
            return new EntityPagedResult<T>(null, false).AddError(exception.Message);
        }
    }
}
