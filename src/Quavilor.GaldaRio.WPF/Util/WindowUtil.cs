/*
 * Window helpers: requests rounded corners from the desktop window manager on build 22000 and
 * later, reads the build number through WMI, and maps a window width to a responsive size class.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Quavilor.GaldaRio.WPF.Controls;
using Quavilor.GaldaRio.WPF.Controls.Enums;

namespace Quavilor.GaldaRio.WPF.Util
{
    internal class WindowUtil
    {
        /// <summary>
        /// Imported from the desktop window manager library; the attribute value is passed by
        /// reference along with its byte size.
        /// </summary>
        [DllImport("dwmapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        /// <summary>
        /// 윈도우에 둥근모서리를 설정하는 정적 함수
        /// </summary>
        /// <param name="window"></param>
        public static void SetRoundedCorner(Controls.Window window)
        {
            try
            {
                if (window == null) return;

                var hwnd = new WindowInteropHelper(window).Handle;
                // A missing handle, or a build below 22000 (including the unknown result of 0),
                // skips the call entirely.
                if (hwnd == IntPtr.Zero || GetWindowsBuildNumber() < 22000) return;

                DWMWINDOWATTRIBUTE attribute = DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE;
                DWM_WINDOW_CORNER_PREFERENCE preference = DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;

                // The result of the call is not checked, so an unsupported attribute has no
                // visible effect.
                DwmSetWindowAttribute(hwnd, attribute, ref preference, sizeof(uint));

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 윈도우즈의 버전을 반환해주는 함수
        /// </summary>
        /// <returns></returns>
        public static int GetWindowsBuildNumber()
        {
            try
            {
                // WMI query: the first BuildNumber that parses as an integer is returned. A result
                // of 0 means unknown and counts as older than 22000. The searcher, its results and
                // each object are released when done.
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
                using ManagementObjectCollection managementObjects = searcher.Get();
                foreach (ManagementObject managementObject in managementObjects)
                {
                    using (managementObject)
                    {
                        foreach (PropertyData propertyData in managementObject.Properties)
                        {
                            // The property name is matched case-insensitively by lowercasing it
                            // first.
                            if (propertyData.Name.ToLower() == "buildnumber")
                            {
                                // A value that is not a string, or does not parse, is skipped and
                                // the search goes on through the remaining properties and objects.
                                if (propertyData.Value is string strVersion && int.TryParse(strVersion, out var version))
                                {
                                    return version;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// 윈도우 폭에 따른 반응형 크기 분류 반환
        /// </summary>
        /// <param name="uIElement"></param>
        /// <returns></returns>
        public static WindowBreakpointRangeType GetWindowBreakpointRangeType(UIElement uIElement)
        {
            try
            {
                // GetWindow returns null when the element is not in a window; ActualWidth then
                // throws, and the catch rethrows the exception unchanged.
                return GetWindowBreakpointRangeType(System.Windows.Window.GetWindow(uIElement).ActualWidth);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 폭에 따른 반응형 크기 분류 반환
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public static WindowBreakpointRangeType GetWindowBreakpointRangeType(double width)
        {
            // Upper bounds are inclusive: 640 is Small, 641 and 1392 are Medium, 1393 and 1920 are
            // Large, 2592 is ExtraLarge, and anything wider is Huge.
            if (width <= 640) { return WindowBreakpointRangeType.Small; }
            else if (width <= 1392) { return WindowBreakpointRangeType.Medium; }
            else if (width <= 1920) { return WindowBreakpointRangeType.Large; }
            else if (width <= 2592) { return WindowBreakpointRangeType.ExtraLarge; }
            else { return WindowBreakpointRangeType.Huge; }
        }
    }
}
