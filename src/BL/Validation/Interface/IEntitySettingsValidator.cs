using Encore.DataContainers.Settings;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation.Interface
{
    /// <summary>
    /// Validates an entity's settings before they are saved.
    /// </summary>
    public interface IEntitySettingsValidator
    {
        /// <summary>
        /// Returns what is wrong with the settings.
        /// </summary>
        ValidationResults Validate(EntitySettings entitySettings);
    }
}
