using System.Collections.Generic;
using Encore.BL.Validation.Interface;
using Encore.DataContainers.Settings;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.BL.Validation
{
    /// <summary>
    /// Validates an entity's settings: every setting needs a value.
    /// </summary>
    public class EntitySettingsValidator : IEntitySettingsValidator
    {
        /// <summary>
        /// Returns a "settingValueRqd" result for each setting with an empty value.
        /// </summary>
        public ValidationResults Validate(EntitySettings entitySettings)
        {
            ValidationResults results = new ValidationResults();
            foreach (KeyValuePair<string, string> setting in entitySettings.Settings)
            {
                if (string.IsNullOrEmpty(setting.Value))
                {
                    results.AddResult(new ValidationResult("settingValueRqd", setting.Key, "settingValueRqd", null, null));
                }
            }
            return results;
        }
    }
}
