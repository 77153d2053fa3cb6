// Stand-in for the SQL Server application configuration data access (SQL Server can't be had here):
// writes the in-memory store.
using System.Collections.Generic;
using Encore.DAL.Interface;
using Encore.DataContainers.Settings;

namespace Encore.DAL.InMemory
{
    /// <summary>
    /// The settings data access, registered as "AppConfigDataAccess".
    /// </summary>
    public class AppConfigDataAccess : IAppConfigDataAccess
    {
        private readonly InMemoryStore store;

        /// <summary>Creates the data access over the store.</summary>
        public AppConfigDataAccess(InMemoryStore store)
        {
            this.store = store;
        }

        public void SaveEntitySettings(EntitySettings entitySettings)
        {
            store.Data.EntitySettings[entitySettings.EntityId] = new Dictionary<string, string>(entitySettings.Settings);
        }
    }
}
