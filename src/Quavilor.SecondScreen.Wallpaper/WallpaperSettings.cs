/*
 * Reads the current user's desktop wallpaper settings from the registry and the Themes folder, and
 * reports when they change. The constructor fills the type, style, tiling, background color and
 * per-monitor file list once through UpdateSettings. Adding the first handler to
 * WallpaperSettingsChanged starts a WMI registry watcher and a file watcher, and removing the last
 * handler stops them. Watcher callbacks run under one lock, refresh the properties, and then
 * schedule the event through a 100 ms timer, so a burst of notifications raises it only once, on a
 * thread-pool thread.
 */
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.UserProcess;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using Windows.System.Threading;
using Windows.UI;
using Microsoft.Win32;

namespace Quavilor.SecondScreen.Wallpaper {
  /// <summary>
  /// Values are cast directly from the BackgroundType registry DWORD, so the numbers must match
  /// what that value holds.
  /// </summary>
  public enum WallpaperType {
    None = -1,
    Picture = 0,
    SolidColor = 1,
    SlideShow = 2,
    WindowsSpotlight = 3
  }
  /// <summary>
  /// Values are parsed from the WallpaperStyle registry string; for example, "10" becomes Fill, and
  /// an unlisted number still casts to an unnamed enum value.
  /// </summary>
  public enum WallpaperStyle {
    None = -1,
    TileOrCenter = 0,
    Stretch = 2,
    Fit = 6,
    Fill = 10,
    Span = 22
  }
  public class WallpaperSettings {
    const String WallpaperRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Wallpapers";
    const String DesktopRegPath = @"Control Panel\Desktop";
    const String ColorsRegPath = @"Control Panel\Colors";
    const string WallpaperFileNamePrefix = "Transcoded";
    const string WallpaperRegistryNamePrefix = "TranscodedImageCache_";
    /// <summary>
    /// Both the file listing and the file watcher use this folder, and only files whose names start
    /// with Transcoded are considered.
    /// </summary>
    readonly string WallpaperFolderPath = Path.Combine(UserFolder.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Windows", "Themes");

    ManagementEventWatcher? registryWatcher;
    FileSystemWatcher? fileWatcher;
    public event EventHandler<EventArgs>? WallpaperSettingsChanged {
      add {
        // The watchers start only when the handler list goes from empty to non-empty, so extra
        // subscribers do not create more watchers.
        if ((wallpaperSettingsChanged == null) || (wallpaperSettingsChanged?.GetInvocationList().Length == 0)) {
          StartWallpaperRegistryWatcher();
          StartWallpaperFileWatcher();
        }
        wallpaperSettingsChanged += value;
      }
      remove {
        wallpaperSettingsChanged -= value;
        // Watchers are torn down once the last handler is gone, so no registry or file events are
        // processed with nobody listening.
        if ((wallpaperSettingsChanged == null) || (wallpaperSettingsChanged?.GetInvocationList().Length == 0)) {
          StopWallpaperRegistryWatcher();
          StopWallpaperFileWatcher();
        }
      }
    }

    public WallpaperType Type { get; private set; }
    public WallpaperStyle Style { get; private set; }
    public bool TileWallpaper { get; private set; }
    public Color BackgroundColor { get; private set; }
    public List<WallpaperFile> WallpaperFiles { get; private set; } = new();

    public WallpaperSettings() {
      UpdateSettings();
    }

    /// <summary>
    /// Each step catches and logs its own exceptions, so one bad registry value does not stop the
    /// steps after it.
    /// </summary>
    void UpdateSettings() {
      Log.Write("(+)");

      UpdateWallpaperType();
      UpdateWallpaperStyle();
      UpdateTileWallpaper();
      UpdateBackgroundColor();
      UpdateWallpaperFiles();
      
      Log.Write("(-)");
    }

    void UpdateWallpaperType() {
      Log.Write("(+)");
      try {
        var value = GetRegistryValue(RegistryHive.CurrentUser, WallpaperRegPath, "BackgroundType");
        // A missing value leaves Type at its previous value, which is the default 0 (Picture) on
        // first construction.
        if (value == null) {
          return;
        }

        Type = (WallpaperType)(int)value;
        Log.Write("Type = " + Type.ToString());
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }
    void UpdateWallpaperStyle() {
      Log.Write("(+)");
      try {
        var value = GetRegistryValue(RegistryHive.CurrentUser, DesktopRegPath, "WallpaperStyle");
        // The value is stored as a string, so anything that is not a numeric string leaves Style
        // unchanged.
        if (!int.TryParse(value as string, out int intValue)) {
          return;
        }

        Style = (WallpaperStyle)intValue;
        Log.Write("Style = " + Style.ToString());
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }
    void UpdateTileWallpaper() {
      Log.Write("(+)");
      try {
        var value = GetRegistryValue(RegistryHive.CurrentUser, DesktopRegPath, "TileWallpaper");
        // Tiling is on only for the exact string "1"; a missing value or any other text gives
        // false.
        TileWallpaper = value as string == "1";

        Log.Write("TileWallpaper = " + TileWallpaper.ToString());
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }
    void UpdateBackgroundColor() {
      Log.Write("(+)");
      try {
        var value = GetRegistryValue(RegistryHive.CurrentUser, ColorsRegPath, "Background");
        // The value is space-separated RGB text; for example, "0 120 215" gives red 0, green 120
        // and blue 215.
        var value_array = (value as string)!.Split(' ');
        // With fewer than three parts, or any part outside 0–255, the method returns and keeps the
        // previous color.
        if (value_array.Length < 3) {
          return;
        }

        if (!byte.TryParse(value_array[0], out byte red)) {
          return;
        }

        if (!byte.TryParse(value_array[1], out byte green)) {
          return;
        }

        if (!byte.TryParse(value_array[2], out byte blue)) {
          return;
        }

        // Alpha is fixed at 255, so the color is always opaque.
        BackgroundColor = Color.FromArgb(255, red, green, blue);
        Log.Write("BackgroundColor = " + BackgroundColor.ToString());
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }

    void UpdateWallpaperFiles() {
      Log.Write("(+)");
      try {
        var filePaths = Directory.GetFiles(WallpaperFolderPath);

        foreach (var name in filePaths) {
          Log.Write("Name = " + name);
        }

        // The list is cleared before it is rebuilt, so readers never see stale entries mixed with
        // new ones.
        WallpaperFiles.Clear();
        // The first file whose path contains TranscodedWallpaper becomes the default entry, with
        // an empty monitor path.
        var defaultWallpaper = filePaths.FirstOrDefault((x) => (x.Contains("TranscodedWallpaper")));
        if (defaultWallpaper != null) {
          Log.Write("defaultWallpaper = " + defaultWallpaper);          
          WallpaperFiles.Add(new WallpaperFile(defaultWallpaper, string.Empty));
        }

        using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)) {
          using RegistryKey? subKey = key.OpenSubKey(DesktopRegPath);
          if (subKey == null) {
            return;
          }

          // Each value named TranscodedImageCache_<suffix> describes one monitor's wallpaper.
          var regNames = subKey.GetValueNames().ToList().FindAll((x) => x.StartsWith(WallpaperRegistryNamePrefix));
          foreach (var regName in regNames) {
            Log.Write("regName = " + regName);

            var value = subKey.GetValue(regName);
            if (value == null) {
              continue;
            }

            var indexString = regName.Replace(WallpaperRegistryNamePrefix, "");
            // The suffix is matched anywhere in a file path; for example, TranscodedImageCache_001
            // gives "001", which picks the first path containing "001".
            var filePath = filePaths.FirstOrDefault((x) => x.Contains(indexString));
            Log.Write("filePath = " + filePath);
            if (string.IsNullOrEmpty(filePath)) {
              continue;
            }

            var source = (byte[])value;
            // The first 544 bytes are skipped, and the rest is read as the monitor path; a value
            // shorter than 544 bytes throws here, and the outer catch ends the rebuild.
            var dest = new byte[source.Length - 544];
            Buffer.BlockCopy(source, 544, dest, 0, dest.Length);

            // The bytes are decoded as UTF-16, and embedded NUL characters are stripped so the
            // path compares as plain text.
            var monitorPath = System.Text.Encoding.Unicode.GetString(dest).Replace("\0", "");
            Log.Write("monitorPath = " + monitorPath);

            WallpaperFiles.Add(new WallpaperFile(filePath, monitorPath));
          }
        }
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }
    /// <summary>
    /// Returns null when the key or value is missing or when opening it throws, and callers treat
    /// null as "keep the previous setting".
    /// </summary>
    static object? GetRegistryValue(RegistryHive registryHive, string subKey, string valueName) {
      object? value = null;
      try {
        using (RegistryKey key = OpenView(registryHive)) {
          using RegistryKey? regKey = key.OpenSubKey(subKey);
          if (regKey != null) {
            value = regKey.GetValue(valueName);
          }
        }
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }

      return value;
    }

    static RegistryKey OpenView(RegistryHive registryHive) {
      RegistryKey key;
      // This variable is set for a 32-bit process running under WOW64 on 64-bit Windows.
      bool wow64bit = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"));

      // The 64-bit view is chosen whenever the OS is 64-bit, so a 32-bit process reads the same
      // keys as a 64-bit one.
      if (Environment.Is64BitOperatingSystem || wow64bit) {
        key = RegistryKey.OpenBaseKey(
            registryHive, RegistryView.Registry64);
      } else {
        key = RegistryKey.OpenBaseKey(
            registryHive, RegistryView.Registry32);
      }

      return key;
    }

    event EventHandler<EventArgs>? wallpaperSettingsChanged;

    void StartWallpaperRegistryWatcher() {
      Log.Write("(+)");
      try {
        // Any previous watcher is stopped first, so restarting never leaves two watchers raising
        // events.
        StopWallpaperRegistryWatcher();

        // must be HKEY_USERS
        var currentIdentity = WindowsIdentity.GetCurrent();
        // The user's SID prefixes each key path, and backslashes are doubled because WQL string
        // literals escape them; only the Wallpapers and Colors keys are watched.
        var query = new WqlEventQuery($@"SELECT * FROM RegistryKeyChangeEvent WHERE (Hive='HKEY_USERS' AND KeyPath='{currentIdentity.User!.Value}\\{WallpaperRegPath.Replace(@"\", @"\\")}') OR (Hive='HKEY_USERS' AND KeyPath='{currentIdentity.User!.Value}\\{ColorsRegPath.Replace(@"\", @"\\")}')");
        Log.Write("QueryString = " + query.QueryString);

        registryWatcher = new(query);
        registryWatcher.EventArrived += RegistryWatcher_EventArrived;
        registryWatcher.Start();
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }

    void RegistryWatcher_EventArrived(object sender, EventArrivedEventArgs e) {
      Log.Write("(+)");
      lock (watcherLock) {
        try {
          // The event fires for any change under the watched keys, so every setting is reread, not
          // just the one that changed.
          UpdateSettings();
          OnWallpaperSettingsChanged();
        } catch (Exception ex) {
          Log.Write("Exception : " + ex.Message);
        }
      }
    }

    public void StopWallpaperRegistryWatcher() {
      try {
        Log.Write("(+)");
        if (registryWatcher == null) {
          return;
        }
        registryWatcher.EventArrived -= RegistryWatcher_EventArrived;
        registryWatcher.Dispose();
        registryWatcher = null;
      } catch (Exception ex) {
        Log.Write("Exception : " + ex.Message);
      }
    }

    /// <summary>
    /// Both Changed and Deleted go to one handler, because either can change which transcoded files
    /// exist.
    /// </summary>
    void StartWallpaperFileWatcher() {
      Log.Write("(+)");
      try {
        StopWallpaperFileWatcher();
        fileWatcher = new FileSystemWatcher();
        fileWatcher.Path = WallpaperFolderPath;
        // File names and last-write times are watched, so both rewrites and renames of a
        // transcoded file are reported.
        fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
        fileWatcher.Filter = WallpaperFileNamePrefix + "*";
        fileWatcher.Changed += FileWatcher_Changed;
        fileWatcher.Deleted += FileWatcher_Changed;
        fileWatcher.EnableRaisingEvents = true;
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }
    /// <summary>
    /// Registry and file watcher events may come on several threads at once; they are handled one
    /// at a time, so the shared file list is rebuilt by one of them at a time.
    /// </summary>
    readonly object watcherLock = new object();
    void FileWatcher_Changed(object sender, FileSystemEventArgs e) {
      lock (watcherLock) {
        try {
          Log.Write("e.Name = " + e.Name);
          // This re-checks the watcher's own name filter; only the file list is rebuilt here, not
          // the registry-based settings.
          if (!e.Name.Contains(WallpaperFileNamePrefix)) {
            return;
          }

          UpdateWallpaperFiles();
          OnWallpaperSettingsChanged();
        } catch (Exception ex) {
          Log.Write("Exception : " + ex.Message);
        }
      }
    }
    private void StopWallpaperFileWatcher() {
      Log.Write("(+)");
      try {
        if (fileWatcher == null) {
          return;
        }
        fileWatcher.Changed -= FileWatcher_Changed;
        fileWatcher.Deleted -= FileWatcher_Changed;
        fileWatcher.Dispose();
        fileWatcher= null;
      } catch (Exception e) {
        Log.Write("Exception : " + e.Message);
      }
    }

    /// <summary>
    /// Holds the pending notification, so that a newer change can cancel it before it fires.
    /// </summary>
    ThreadPoolTimer? wallpaperChangedTimer = null;
    void OnWallpaperSettingsChanged() {
      Log.Write("(+)");
      // Cancelling the pending timer restarts the 100 ms wait, so that changes 50 ms apart raise
      // the event once, 100 ms after the last one.
      if (wallpaperChangedTimer != null) {
        wallpaperChangedTimer.Cancel();
      }

      wallpaperChangedTimer = ThreadPoolTimer.CreateTimer(
              (ThreadPoolTimer source) => {
                Log.Write("Raise event");
                // Runs on a thread-pool thread outside watcherLock, so handlers must not assume
                // the UI thread.
                wallpaperSettingsChanged?.Invoke(this, new EventArgs());
              }, TimeSpan.FromMilliseconds(100));
    }
  }
}
