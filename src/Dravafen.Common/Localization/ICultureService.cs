using System.Collections.Generic;

namespace Dravafen.Common.Localization
{
    /// <summary>
    /// A language or culture that the application offers.
    /// </summary>
    public interface ICulture
    {
    }

    /// <summary>
    /// Gives the cultures that the application offers.
    /// </summary>
    public interface ICultureService
    {
        ICulture GetCulture(string identifier);
        IEnumerable<ICulture> GetAllCultures();
    }
}
