using System.Collections.Generic;

namespace Encore.DataContainers.Settings
{
    /// <summary>
    /// The named settings of one entity, such as a user.
    /// </summary>
    public class EntitySettings
    {
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        /// <summary>The entity's id (for a user, the user's id).</summary>
        public int EntityId { get; set; }

        /// <summary>The settings by name.</summary>
        public IDictionary<string, string> Settings
        {
            get { return settings; }
        }
    }
}
