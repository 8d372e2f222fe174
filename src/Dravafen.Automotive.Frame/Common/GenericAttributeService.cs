using Dravafen.Automotive.Common.Services.Common;

namespace Dravafen.Automotive.Frame.Common
{
    /// <summary>
    /// Stores extra named values of entities.
    /// </summary>
    public class GenericAttributeService : IGenericAttributeService
    {
    }
}
