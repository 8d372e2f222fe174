namespace Dravafen.Common.Configuration
{
    /// <summary>
    /// Marks a class of settings loaded from the setting rows by its property names.
    /// </summary>
    public interface ISettings
    {
    }
}
