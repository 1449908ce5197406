/*
 * Detects Windows 11 by parsing the device family version string as a 64-bit integer and splitting
 * it into 16-bit fields.
 */
using Windows.System.Profile;

namespace Quavilor.GaldaRio.WPF.Util
{
    internal class VersionUtil
    {
        public static bool IsWindows11()
        {
            // ulong.Parse throws on text that is not a number, and nothing here catches it, so the
            // exception reaches the caller.
            ulong version = ulong.Parse(AnalyticsInfo.VersionInfo.DeviceFamilyVersion);

            // https://learn.microsoft.com/en-us/uwp/api/windows.system.profile.analyticsversioninfo.deviceFamilyversion
            // Resolving a Windows version number
            ulong major = (version & 0xFFFF000000000000L) >> 48;
            ulong minor = (version & 0x0000FFFF00000000L) >> 32;
            // Example: version 10.0.22000.x packs major 10 into bits 48 to 63, minor 0 into bits
            // 32 to 47 and build 22000 into bits 16 to 31; the low 16 revision bits are ignored.
            ulong build = (version & 0x00000000FFFF0000) >> 16;

            // Windows 11 is identified as 10.0.22000 and higher
            if (major == 10 && minor == 0 && build >= 22000)
            {
                return true;
            }
            return false;
        }
    }
}
