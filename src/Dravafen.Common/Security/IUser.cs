namespace Dravafen.Common.Security
{
    /// <summary>
    /// A signed-up user of the application.
    /// </summary>
    public interface IUser
    {
        string UserName { get; }

        TKey GetIdValue<TKey>();
    }
}
