namespace Dravafen.Automotive.Common.Logging
{
    /// <summary>
    /// Records what users do.
    /// </summary>
    public interface IUserActivityService
    {
    }
}
