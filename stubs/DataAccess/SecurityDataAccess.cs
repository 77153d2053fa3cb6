// Stand-in for the SQL Server security data access (SQL Server can't be had here): reads and writes the
// in-memory store.
using System.Collections.Generic;
using System.Linq;
using Encore.DAL.Interface;
using Encore.DataContainers.People;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// The security data access, registered as "SecurityDataAccess".
    /// </summary>
    public class SecurityDataAccess : ISecurityDataAccess
    {
        private readonly InMemoryStore store;

        /// <summary>Creates the data access over the store.</summary>
        public SecurityDataAccess(InMemoryStore store)
        {
            this.store = store;
        }

        public void ExpirePassword(string username)
        {
            UserRow user = store.RequireUser(username);
            store.Replace(user, user with { Expired = true });
        }

        public IList<string> GetAllRoles()
        {
            return EncorePersonRole.AllEncoreRoles().Select(r => r.ToString()).ToList();
        }

        public void ChangePassword(string username, string newPassword)
        {
            UserRow user = store.RequireUser(username);
            store.Replace(user, InMemoryStore.WithPassword(user, InMemoryStore.Hash(newPassword)));
        }

        public void LockUserAccount(string username)
        {
            UserRow user = store.RequireUser(username);
            store.Replace(user, user with { Locked = true });
        }

        public void UnlockUserAccount(string username)
        {
            UserRow user = store.RequireUser(username);
            store.Replace(user, user with { Locked = false });
        }
    }
}
