using System;

namespace Encore.Features
{
    /// <summary>
    /// Features a host turns on as AppContext switches, in its runtimeconfig or with AppContext.SetSwitch.
    /// </summary>
    public static class Feature
    {
        /// <summary>
        /// True when the switch of the feature's name is on; an absent switch is off.
        /// </summary>
        public static bool IsEnabled(string featureName)
        {
            bool isEnabled;
            return AppContext.TryGetSwitch(featureName, out isEnabled) && isEnabled;
        }
    }
}
