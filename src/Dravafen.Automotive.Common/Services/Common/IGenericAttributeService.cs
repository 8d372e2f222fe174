namespace Dravafen.Automotive.Common.Services.Common
{
    /// <summary>
    /// Stores extra named values of entities.
    /// </summary>
    public interface IGenericAttributeService
    {
    }
}
