/*
 * Checks that the wallpaper settings are read from the current user's registry and from transcoded
 * image files in a Themes folder, and that writing those files raises a change event. The
 * constructor points XDG_CONFIG_HOME at a fresh folder and clears every existing
 * TranscodedImageCache_ value. Each registry write goes through SetValue, which records the
 * previous value and any key it had to create, and Dispose replays those records to restore the
 * registry before deleting the folder.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Quavilor.SecondScreen.Wallpaper;
using Windows.UI;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Wallpaper
{
    /// <summary>
    /// These tests move the ApplicationData folder through an environment variable and write
    /// the current user's registry, so they run alone.
    /// </summary>
    [CollectionDefinition("Wallpaper", DisableParallelization = true)]
    public class WallpaperCollection
    {
    }

    /// <summary>
    /// Runs in the Wallpaper collection, which disables parallel runs.
    /// </summary>
    [Collection("Wallpaper")]
    public class WallpaperSettingsTests : IDisposable
    {
        const string WallpapersKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Wallpapers";
        const string DesktopKey = @"Control Panel\Desktop";
        const string ColorsKey = @"Control Panel\Colors";
        /// <summary>
        /// A sample monitor device path, written into cache values and expected back as a file's
        /// monitor path.
        /// </summary>
        const string MonitorPath = @"\\?\DISPLAY#ABC1234#5&1a2b3c&0&UID4352#{e6f07b5f-ee97-4a90-b076-33f57bf4eaa7}";

        readonly string? savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly string configHome;
        readonly string themes;
        /// <summary>
        /// Each entry holds a key, value name, old value and its kind; a null old value means the
        /// name did not exist.
        /// </summary>
        readonly List<(string Key, string Name, object? Value, RegistryValueKind Kind)> savedValues = new List<(string, string, object?, RegistryValueKind)>();
        /// <summary>
        /// Only the topmost missing key of each path, so deleting it removes the rest below.
        /// </summary>
        readonly List<string> createdKeys = new List<string>();

        public WallpaperSettingsTests()
        {
            // The part pairs cache values with files by the digits in their names, so the
            // folder name carries none.
            configHome = Path.Combine(Path.GetTempPath(), "wallpaper-" + new string(Guid.NewGuid().ToString("N").Select(c => (char)('a' + c % 16)).ToArray()));
            // The image files are looked up in this Themes folder under the moved config home.
            themes = Path.Combine(configHome, "Microsoft", "Windows", "Themes");
            Directory.CreateDirectory(themes);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);

            using (RegistryKey? desktop = Registry.CurrentUser.OpenSubKey(DesktopKey))
            {
                // Existing cache values are removed through SetValue, so the tests see only their
                // own and Dispose restores the originals.
                foreach (string name in desktop?.GetValueNames().Where(n => n.StartsWith("TranscodedImageCache_")).ToArray() ?? new string[0])
                {
                    SetValue(DesktopKey, name, null, RegistryValueKind.Unknown);
                }
            }
        }

        public void Dispose()
        {
            // Restoring in reverse means that when one name was saved twice, its first, original
            // value is written last.
            foreach (var saved in Enumerable.Reverse(savedValues))
            {
                using RegistryKey key = Registry.CurrentUser.CreateSubKey(saved.Key);
                // A name that did not exist before is deleted rather than set.
                if (saved.Value == null)
                {
                    key.DeleteValue(saved.Name, false);
                }
                else
                {
                    key.SetValue(saved.Name, saved.Value, saved.Kind);
                }
            }
            // Created keys are deleted after the values are restored, so keys reopened by
            // CreateSubKey while restoring are removed too.
            foreach (string created in createdKeys)
            {
                Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
            // Recursive delete of the whole folder, image files included.
            Directory.Delete(configHome, true);
        }

        /// <summary>
        /// Writes (or, for null, removes) a value of the current user, keeping the old one and
        /// the first key it had to create for Dispose.
        /// </summary>
        void SetValue(string keyPath, string name, object? value, RegistryValueKind kind)
        {
            string[] parts = keyPath.Split('\\');
            // Opens each prefix from the top, for example Control Panel and then Control
            // Panel\Desktop, and records the first that does not exist; stopping there is enough
            // because deleting that key deletes everything under it.
            for (int i = 1; i <= parts.Length; i++)
            {
                string path = string.Join("\\", parts, 0, i);
                using RegistryKey? existing = Registry.CurrentUser.OpenSubKey(path);
                if (existing == null)
                {
                    createdKeys.Add(path);
                    break;
                }
            }
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath);
            // GetValue returns null for an absent name, and then the kind is recorded as Unknown,
            // since there is no value to ask GetValueKind about.
            object? old = key.GetValue(name);
            savedValues.Add((keyPath, name, old, old == null ? RegistryValueKind.Unknown : key.GetValueKind(name)));
            if (value == null)
            {
                key.DeleteValue(name, false);
            }
            else
            {
                key.SetValue(name, value, kind);
            }
        }

        static byte[] CacheValue(int headerLength, string monitorPath)
        {
            // The value is headerLength zero bytes followed by the path in UTF-16 and two NUL
            // characters (four bytes); a 544-byte header is read in these tests and a 100-byte one
            // is not.
            return new byte[headerLength].Concat(Encoding.Unicode.GetBytes(monitorPath + "\0\0")).ToArray();
        }

        [Fact]
        public void ReadsRegistrySettingsAndCachedImages()
        {
            SetValue(WallpapersKey, "BackgroundType", 1, RegistryValueKind.DWord);
            SetValue(DesktopKey, "WallpaperStyle", "10", RegistryValueKind.String);
            SetValue(DesktopKey, "TileWallpaper", "1", RegistryValueKind.String);
            SetValue(ColorsKey, "Background", "0 120 215", RegistryValueKind.String);
            // Cache 000 pairs with Transcoded_000 by its digits and names the monitor.
            SetValue(DesktopKey, "TranscodedImageCache_000", CacheValue(544, MonitorPath), RegistryValueKind.Binary);
            File.WriteAllText(Path.Combine(themes, "TranscodedWallpaper"), "default image");
            File.WriteAllText(Path.Combine(themes, "Transcoded_000"), "monitor image");

            var settings = new WallpaperSettings();

            // BackgroundType 1 reads as SolidColor and WallpaperStyle "10" as Fill.
            Assert.Equal(WallpaperType.SolidColor, settings.Type);
            Assert.Equal(WallpaperStyle.Fill, settings.Style);
            Assert.True(settings.TileWallpaper);
            // The three decimal parts become hex 00, 78 and D7 after an opaque FF alpha.
            Assert.Equal("#FF0078D7", settings.BackgroundColor.ToString());
            // The plain TranscodedWallpaper comes first with no monitor, then the per-monitor
            // file.
            Assert.Equal(2, settings.WallpaperFiles.Count);
            Assert.Equal("default image", File.ReadAllText(settings.WallpaperFiles[0].FilePath));
            Assert.Equal(string.Empty, settings.WallpaperFiles[0].MonitorDevicePath);
            Assert.Equal("monitor image", File.ReadAllText(settings.WallpaperFiles[1].FilePath));
            Assert.Equal(MonitorPath, settings.WallpaperFiles[1].MonitorDevicePath);
        }

        [Fact]
        public void BadOrMissingValuesKeepFallbacks()
        {
            // An absent type and tile value, a non-numeric style and a color with two parts all
            // leave the defaults.
            SetValue(WallpapersKey, "BackgroundType", null, RegistryValueKind.Unknown);
            SetValue(DesktopKey, "WallpaperStyle", "fill", RegistryValueKind.String);
            SetValue(DesktopKey, "TileWallpaper", null, RegistryValueKind.Unknown);
            SetValue(ColorsKey, "Background", "0 120", RegistryValueKind.String);
            // Too short a cache value, and one whose image file is missing.
            SetValue(DesktopKey, "TranscodedImageCache_000", CacheValue(100, MonitorPath), RegistryValueKind.Binary);
            SetValue(DesktopKey, "TranscodedImageCache_001", CacheValue(544, MonitorPath), RegistryValueKind.Binary);
            File.WriteAllText(Path.Combine(themes, "TranscodedWallpaper"), "default image");
            File.WriteAllText(Path.Combine(themes, "Transcoded_000"), "monitor image");

            var settings = new WallpaperSettings();

            Assert.Equal(default(WallpaperType), settings.Type);
            Assert.Equal(default(WallpaperStyle), settings.Style);
            Assert.False(settings.TileWallpaper);
            Assert.Equal(default(Color), settings.BackgroundColor);
            // Cache 000 is too short and cache 001 has no Transcoded_001, so only the default
            // image remains, though Transcoded_000 exists.
            WallpaperFile file = Assert.Single(settings.WallpaperFiles);
            Assert.Equal(string.Empty, file.MonitorDevicePath);
        }

        [Fact]
        public void BurstOfImageWritesRaisesOneChangeUntilLastHandlerIsRemoved()
        {
            string image = Path.Combine(themes, "TranscodedWallpaper");
            var settings = new WallpaperSettings();
            // No image exists yet, so the list starts empty.
            Assert.Empty(settings.WallpaperFiles);
            int raised = 0;
            using var firstRaise = new SemaphoreSlim(0);
            EventHandler<EventArgs> handler = (sender, e) =>
            {
                Interlocked.Increment(ref raised);
                firstRaise.Release();
            };

            settings.WallpaperSettingsChanged += handler;
            // Three writes in quick succession to the one image file.
            for (int i = 0; i < 3; i++)
            {
                File.WriteAllText(image, "image " + i);
            }

            // Waits up to five seconds for the first event, then 300 ms for any further one, so a
            // count of one shows the burst was reported once.
            Assert.True(firstRaise.Wait(TimeSpan.FromSeconds(5)));
            Thread.Sleep(300);
            Assert.Equal(1, Volatile.Read(ref raised));
            // The list has been read again and now holds the new image.
            Assert.Single(settings.WallpaperFiles);

            // With the watchers stopped, removing the image no longer empties the list.
            settings.WallpaperSettingsChanged -= handler;
            File.Delete(image);
            Thread.Sleep(300);
            // The file list keeps the deleted image, since nothing reads it again.
            Assert.Single(settings.WallpaperFiles);
        }
    }
}
