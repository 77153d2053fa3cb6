using Encore.DataContainers.Settings;

namespace Encore.DAL.Interface
{
    /// <summary>
    /// Data access of settings.
    /// </summary>
    public interface IAppConfigDataAccess
    {
        /// <summary>Stores the entity's settings.</summary>
        void SaveEntitySettings(EntitySettings entitySettings);
    }
}
