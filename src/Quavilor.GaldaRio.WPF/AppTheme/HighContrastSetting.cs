/*
 * Turns WPF's static SystemParameters change notifications into HighContrastSettingChanged,
 * passing the freshly read high-contrast value. The constructor subscribes and the finalizer
 * unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Quavilor.GaldaRio.WPF.AppTheme
{
    public class HighContrastSetting
    {
        ~HighContrastSetting()
        {
            RemoveEventHandler();
        }

        public HighContrastSetting()
        {
            AddEventHandler();
        }

        public event EventHandler<bool> HighContrastSettingChanged;

        private void AddEventHandler()
        {
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
        }

        private void RemoveEventHandler()
        {
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
        }

        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to any other system parameter are ignored.
            if (e.PropertyName == "HighContrast")
            {
                HighContrastSettingChanged?.Invoke(this, HighContrastHelper.IsHighContrast());
            }
        }
    }
}
