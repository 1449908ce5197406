/*
 * Wraps the app's local settings container with three static calls that read, write and remove a
 * value by key. Each call logs any exception instead of letting it reach the caller.
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using Windows.Storage;

namespace Quavilor.SecondScreen.Settings
{
    public sealed class LocalSettings
    {
        /// <summary>
        /// Returns null both when the key is absent and when the lookup throws, so callers cannot
        /// tell those two cases apart.
        /// </summary>
        public static object GetLocalSettings(string settingName)
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings.Values;
                if (localSettings.ContainsKey(settingName))
                {
                    return localSettings[settingName];
                }
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
            return null;
        }

        public static void SetLocalSettings(string settingName, object value)
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings.Values;
                // Overwrites any earlier value under the key; a failure here is only logged.
                localSettings[settingName] = value;
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }

        public static void RemoveLocalSettings(string settingName)
        {
            try
            {
                var localSettings = ApplicationData.Current.LocalSettings.Values;
                // Removing a key that is not present goes through the same path, and any exception
                // is logged.
                localSettings.Remove(settingName);
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }
    }
}
