/*
 * Applies one theme's resource dictionaries to the running application. Load picks the URI list
 * for the requested theme. AddAppResources then removes the dictionaries this loader merged last
 * time, merges the new list in order, and merges the library's default style dictionary if it is
 * absent. Failures go to debug output instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.AppTheme
{
    internal class AppThemeLoader
    {
        private List<string> _lightThemeResourceUriStrings;
        private List<string> _darkThemeResourceUriStrings;
        private List<string> _highContrastResourceUriStrings;
        /// <summary>
        /// Dictionaries merged by the last call. Only these are removed on the next switch, so
        /// dictionaries merged by other code stay in place.
        /// </summary>
        private List<ResourceDictionary> _addedResources = new List<ResourceDictionary>();
        private readonly string _defaultStyleResourceUriString = "pack://application:,,,/Quavilor.GaldaRio.WPF;Component/Controls/DefaultStyle.xaml";

        /// <summary>
        /// A null list is replaced by an empty one, so that theme loads only the default style.
        /// Non-null lists are kept by reference.
        /// </summary>
        public AppThemeLoader(List<string> lightThemeResourceUriStrings,
                              List<string> darkThemeResourceUriStrings,
                              List<string> highContrastResourceUriStrings)
        {
            _lightThemeResourceUriStrings = lightThemeResourceUriStrings != null ? lightThemeResourceUriStrings : new List<string>();
            _darkThemeResourceUriStrings = darkThemeResourceUriStrings != null ? darkThemeResourceUriStrings : new List<string>();
            _highContrastResourceUriStrings = highContrastResourceUriStrings != null ? highContrastResourceUriStrings : new List<string>();
        }

        public void Load(AppThemes theme)
        {
            // An exception, such as an invalid URI, stops the loop. Dictionaries merged before it
            // stay tracked and are removed by the next Load.
            try
            {
                List<string> uriStrings = GetUriString(theme);
                AddAppResources(uriStrings);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }
        }

        private List<string> GetUriString(AppThemes theme)
        {
            switch (theme)
            {
                case AppThemes.Light:
                    return _lightThemeResourceUriStrings;
                case AppThemes.Dark:
                    return _darkThemeResourceUriStrings;
                case AppThemes.HighContrast:
                    return _highContrastResourceUriStrings;
                // Unknown and undefined values fall back to the light list. The assert fires only
                // in debug builds.
                default:
                    Debug.Assert(false, "Not supported theme");
                    return _lightThemeResourceUriStrings;
            }
        }

        private void AddAppResources(List<string> uriStrings)
        {
            // The lock serializes calls on this instance, so one remove-then-add sequence cannot
            // interleave with another.
            lock (_addedResources)
            {
                foreach (ResourceDictionary resource in _addedResources)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(resource);
                }
                _addedResources.Clear();
                foreach (string uriString in uriStrings)
                {
                    if (string.IsNullOrEmpty(uriString) == false)
                    {
                        // A URI that is already merged, by this loader or elsewhere, is skipped
                        // with a warning.
                        if (ResourceDicionaryExists(uriString) == false)
                        {
                            ResourceDictionary resource = new ResourceDictionary { Source = new Uri(uriString, UriKind.Absolute) };
                            Application.Current.Resources.MergedDictionaries.Add(resource);
                            _addedResources.Add(resource);
                        }
                        else
                        {
                            Debug.WriteLine("[WARNING] Resource Dictionary already exists. " + uriString);
                        }
                    }
                }

                // The default style is not tracked, so it survives theme switches. On later
                // switches the new theme dictionaries are merged after it.
                if (ResourceDicionaryExists(_defaultStyleResourceUriString) == false)
                {
                    ResourceDictionary resource = new ResourceDictionary { Source = new Uri(_defaultStyleResourceUriString, UriKind.Absolute) };
                    Application.Current.Resources.MergedDictionaries.Add(resource);
                }
            }
        }

        private bool ResourceDicionaryExists(string uriString)
        {
            // Compares each merged dictionary's Source with the string. Dictionaries without a
            // Source never match.
            return Application.Current.Resources.MergedDictionaries.Any(item => item.Source != null && item.Source.Equals(uriString));
        }
    }
}
