/*
 * Contract for looking users up by id or name, each in a blocking and a Task form with a cached
 * flag. It also checks the blacklist, updates a user into an EntityResult and lists all users.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dravafen.Common.Domain;

namespace Dravafen.Common.Security
{
    /// <summary>
    /// Finds and keeps the application's users.
    /// </summary>
    public interface IUserManager
    {
        IUser FindById<TKey>(TKey id, bool cached = false);

        Task<IUser> FindByIdAsync<TKey>(TKey id, bool cached = false);

        IUser FindByName(string userName, bool cached);

        Task<IUser> FindByNameAsync(string userName, bool cached);

        bool IsInBlackList(IUser user);

        EntityResult<IUser> Update(IUser user);

        IEnumerable<IUser> GetAllUsers(bool cached = false);
    }
}
