/*
 * Checks the static settings over local application data: defaults for absent keys, round trips of
 * scalars, string lists and data contract lists, the fallback for unreadable stored values, key
 * removal, and the DataChanged signal. Each test points XDG_DATA_HOME at its own temporary folder
 * in the constructor and restores it in Dispose, so settings written by one test are not read by
 * another; the LocalSettings collection keeps these tests from running in parallel on the shared
 * variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quavilor.SecondScreen.Settings;
using Windows.Foundation;
using Windows.Storage;
using Xunit;

namespace Quavilor.SecondScreen.Tests.Settings
{
    /// <summary>
    /// Each test keeps the local settings in a temporary folder: XDG_DATA_HOME moves the local
    /// application data under Mono; it is restored and the folder deleted afterwards.
    /// </summary>
    [Collection("LocalSettings")]
    public sealed class SecondScreenSettingsTests : IDisposable
    {
        private const string DataHome = "XDG_DATA_HOME";
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value from
        /// before the test changed it, and Dispose puts it back, null included.
        /// </summary>
        private readonly string previousDataHome = Environment.GetEnvironmentVariable(DataHome);
        /// <summary>
        /// Only a path; nothing creates the folder here.
        /// </summary>
        private readonly string folder = NewFolder();

        public SecondScreenSettingsTests()
        {
            Environment.SetEnvironmentVariable(DataHome, folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(DataHome, previousDataHome);
            // The folder exists only if a test wrote a setting, so the check keeps
            // Directory.Delete from throwing when it was never made.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static string NewFolder()
        {
            // A random file name under the temp path gives each test a distinct folder.
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        }

        [Fact]
        public void MissingKeysGiveEachPropertysOwnDefault()
        {
            // Absent keys do not share one default: the first-launch and auto-connect flags
            // default to true, the onboarding flag to false, numbers to 0 and the last device id
            // to an empty string.
            Assert.True(SecondScreenSettings.IsFirstLaunch);
            Assert.True(SecondScreenSettings.IsAutoConnectEnabled);
            Assert.False(SecondScreenSettings.IsOnboardingCompleted);
            Assert.Equal(0L, SecondScreenSettings.LaunchTicks);
            Assert.Equal(0, SecondScreenSettings.LocalBluetoothLmpVersion);
            Assert.Equal(string.Empty, SecondScreenSettings.LastConnectedDeviceId);
        }

        [Fact]
        public void TypedSettingsRoundTripAndStayInTheSettingsFolder()
        {
            // Values of four types (long, int, string, bool) are written to the current folder.
            SecondScreenSettings.LaunchTicks = 638400000000000000L;
            SecondScreenSettings.LocalBluetoothLmpVersion = 12;
            SecondScreenSettings.LastConnectedDeviceId = "tablet-1";
            SecondScreenSettings.IsFirstLaunch = false;

            // Another, empty folder holds none of them; back in the first, all are read again.
            string otherFolder = NewFolder();
            Environment.SetEnvironmentVariable(DataHome, otherFolder);
            Assert.Equal(0L, SecondScreenSettings.LaunchTicks);
            Assert.True(SecondScreenSettings.IsFirstLaunch);
            Environment.SetEnvironmentVariable(DataHome, folder);

            // Reading again from the first folder, after the other folder gave defaults, shows the
            // values were stored in that folder.
            Assert.Equal(638400000000000000L, SecondScreenSettings.LaunchTicks);
            Assert.Equal(12, SecondScreenSettings.LocalBluetoothLmpVersion);
            Assert.Equal("tablet-1", SecondScreenSettings.LastConnectedDeviceId);
            Assert.False(SecondScreenSettings.IsFirstLaunch);
        }

        [Fact]
        public void ConnectedDeviceIdsKeepDuplicatesWhileDefaultSettingsSetDeviceIdsDoNot()
        {
            foreach (string id in new[] { "a", "b", "a" })
            {
                // Each id goes to both lists in the same order.
                SecondScreenSettings.SetConnectedDeviceId(id);
                SecondScreenSettings.SetDefaultSettingsSetDeviceId(id);
            }

            // The connected list appends on every call, so "a" appears twice; the default-settings
            // list skips an id already present.
            Assert.Equal(new[] { "a", "b", "a" }, SecondScreenSettings.ConnectedDeviceIds);
            Assert.Equal(new[] { "a", "b" }, SecondScreenSettings.DefaultSettingsSetDeviceIds);
        }

        [Fact]
        public void DeviceListsRoundTripTheirDataContractFields()
        {
            // Both data contract lists are replaced whole; tab-2 leaves its two flags at false.
            SecondScreenSettings.GalaxyTabDevices = new List<GalaxyTabDevice>
            {
                new GalaxyTabDevice("tab-1") { IsGaldaRio5OrHigher = true, HasSecondScreenPackage = true },
                new GalaxyTabDevice("tab-2")
            };
            SecondScreenSettings.PairedDevices = new List<PairedDevice> { new PairedDevice("paired-1") };

            List<GalaxyTabDevice> tabs = SecondScreenSettings.GalaxyTabDevices;
            Assert.Equal(new[] { "tab-1", "tab-2" }, tabs.Select(x => x.DeviceId));
            Assert.Equal(new[] { true, false }, tabs.Select(x => x.IsGaldaRio5OrHigher));
            Assert.Equal(new[] { true, false }, tabs.Select(x => x.HasSecondScreenPackage));
            Assert.Equal("paired-1", Assert.Single(SecondScreenSettings.PairedDevices).DeviceId);
        }

        [Fact]
        public void StoredValueThatIsNotAReadableListGivesAnEmptyList()
        {
            // Raw values of the wrong shape are written straight through LocalSettings: a plain
            // string for a string list and a number for a device list; setting the paired list to
            // null is the third case.
            LocalSettings.SetLocalSettings("ConnectedDeviceIds", "not a list");
            LocalSettings.SetLocalSettings("GalaxyTabDevices", 5);
            SecondScreenSettings.PairedDevices = null;

            Assert.Empty(SecondScreenSettings.ConnectedDeviceIds);
            Assert.Empty(SecondScreenSettings.GalaxyTabDevices);
            Assert.Empty(SecondScreenSettings.PairedDevices);
        }

        [Fact]
        public void SignallingSetterRecordsItsKeyBeforeRaisingDataChanged()
        {
            var seen = new List<string>();
            // The handler reads the key and the value while the event is raised, so it shows what
            // had been stored by then.
            TypedEventHandler<ApplicationData, object> handler = (sender, args) =>
                seen.Add(SecondScreenSettings.DataChangedKey + "=" + SecondScreenSettings.IsUsbEnabled);
            ApplicationData.Current.DataChanged += handler;
            try
            {
                SecondScreenSettings.IsUsbEnabled = true;
            }
            finally
            {
                ApplicationData.Current.DataChanged -= handler;
            }

            // One event, and by then both the key and the new value were in place.
            Assert.Equal(new[] { "IsUsbEnabled=True" }, seen);
        }

        [Fact]
        public void RemoveLocalSettingsRemovesAKeyAndIgnoresAnAbsentOne()
        {
            SecondScreenSettings.LastConnectedDeviceId = "tablet-1";
            SecondScreenSettings.IsOnboardingCompleted = true;

            LocalSettings.RemoveLocalSettings("LastConnectedDeviceId");
            // Removing a key that is already gone does not throw.
            LocalSettings.RemoveLocalSettings("LastConnectedDeviceId");

            Assert.Equal(string.Empty, SecondScreenSettings.LastConnectedDeviceId);
            // Only the named key is removed; other settings stay.
            Assert.True(SecondScreenSettings.IsOnboardingCompleted);
        }
    }
}
