using Dravafen.Common.Security;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// Who the current request acts for.
    /// </summary>
    public interface IWorkContext
    {
        IUser CurrentUser { get; set; }

        bool IsAdmin { get; }
    }
}
