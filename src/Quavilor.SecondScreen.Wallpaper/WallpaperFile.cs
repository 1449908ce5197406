/*
 * Immutable pairing of a wallpaper image path with a monitor device path, which is empty for the
 * shared default wallpaper.
 */
namespace Quavilor.SecondScreen.Wallpaper {
  public sealed class WallpaperFile {
    public string FilePath { get; private set; }
    public string MonitorDevicePath { get; private set; }

    public WallpaperFile(string filePath, string monitorDevicePath) {
      FilePath = filePath;
      MonitorDevicePath = monitorDevicePath;
    }
  }
}
