/*
 * Two ways a form value can be matched: exactly, or by its start.
 */
namespace Dravafen.Web.Mvc.Controllers
{
    public enum FormValueRequirement
    {
        Equal,
        StartsWith
    }
}
