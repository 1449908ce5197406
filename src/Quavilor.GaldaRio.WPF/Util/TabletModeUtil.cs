/*
 * Reports whether Windows tablet mode is on by reading the TabletMode value under the current
 * user's ImmersiveShell registry key.
 */
using System;
using Microsoft.Win32;
using Quavilor.GaldaRio.WPF.Controls;

namespace Quavilor.GaldaRio.WPF.Util
{
    internal class TabletModeUtil
    {
        public static bool IsTabletMode(Window window)
        {
            bool isTabletMode = false;
            try
            {
                var value = Registry.GetValue(
                   @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell",
                   "TabletMode",
                   null);

                // True only for an integer value of 1. A missing value, another type or a registry
                // error gives false.
                isTabletMode = value is int intValue && intValue == 1;
            }
            catch(Exception) 
            {
            }
          
            return isTabletMode;
        }
    }
}
