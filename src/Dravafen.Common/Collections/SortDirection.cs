/*
 * Direction that Orderable uses to pick OrderBy/ThenBy or their Descending forms.
 */
namespace Dravafen.Common.Collections
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
