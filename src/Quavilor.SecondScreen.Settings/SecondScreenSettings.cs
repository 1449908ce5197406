/*
 * Exposes the app's persisted settings as static properties backed by LocalSettings, each stored
 * under a key spelled exactly like its property name. Scalar getters map a missing value to a
 * default: 0 for numbers and an empty string for text. Flags default to false, except
 * IsFirstLaunch and IsAutoConnectEnabled, which default to true. List properties round-trip
 * through JSON strings and fall back to an empty list. Some setters also call SignalDataChanged,
 * which records the changed key in DataChangedKey and then raises the app's data-changed signal,
 * so listeners can tell which setting moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavilor.SecondScreen.Diagnostics;
using Quavilor.SecondScreen.Data;
using Windows.Storage;

namespace Quavilor.SecondScreen.Settings
{
    /// <summary>
    /// Holds no instance state: every value lives in the settings store, so each read goes back to
    /// it and nothing is cached here.
    /// </summary>
    public sealed class SecondScreenSettings
    {
        public static long LaunchTicks
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("LaunchTicks");
                // The stored object must be a boxed long for this unboxing, which the setter
                // ensures by passing a long; 0 means nothing has been stored yet.
                return val == null ? 0L : (long)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("LaunchTicks", value);
                // Signalled after the write, so a listener woken by the signal already reads the
                // new tick count.
                SignalDataChanged("LaunchTicks");
            }
        }

        public static long SuspendingTicks
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("SuspendingTicks");
                return val == null ? 0L : (long)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("SuspendingTicks", value);
                SignalDataChanged("SuspendingTicks");
            }
        }

        public static string ToastNotificationArgument
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("ToastNotificationArgument");
                // The `as string` cast turns a stored value of another type into null rather than
                // throwing, so this getter can still return null even though a missing key yields
                // an empty string.
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("ToastNotificationArgument", value);
                SignalDataChanged("ToastNotificationArgument");
            }
        }

        public static string LastConnectedDeviceId
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("LastConnectedDeviceId");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                // Unlike the tick and toast settings, this setter writes silently and raises no
                // data-changed signal.
                LocalSettings.SetLocalSettings("LastConnectedDeviceId", value);
            }
        }



        /// <summary>
        /// Account id and name are kept under separate keys with no link between them, so writing
        /// one leaves the other as it was.
        /// </summary>
        public static string QuavilorAccountId
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("QuavilorAccountId");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("QuavilorAccountId", value);
            }
        }

        public static string QuavilorAccountName
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("QuavilorAccountName");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("QuavilorAccountName", value);
            }
        }

        public static string LocalDeviceName
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("LocalDeviceName");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("LocalDeviceName", value);
            }
        }

        public static string EntityTag
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("EntityTag");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("EntityTag", value);
            }
        }




        public static List<string> ConnectedDeviceIds
        {
            get
            {
                try
                {
                    // The stored form is a JSON string. Both the cast and the deserialization sit
                    // inside the try, so a stored value of another type or malformed JSON ends in
                    // the empty list below.
                    if (LocalSettings.GetLocalSettings("ConnectedDeviceIds") != null)
                    {
                        return JsonDataSerializer.Deserialize<List<string>>((string)LocalSettings.GetLocalSettings("ConnectedDeviceIds"));
                    }
                }
                catch (Exception e)
                {
                    Log.Write("Exception : " + e);
                }
                // A new empty list on every miss, so callers may add to it. Changes persist only
                // when the list is assigned back to the property.
                return new List<string>();
            }
            set
            {
                // Null is written as-is instead of being serialized, so the next read finds no
                // value and returns an empty list.
                if (value != null)
                {
                    LocalSettings.SetLocalSettings("ConnectedDeviceIds", JsonDataSerializer.Serialize<List<string>>(value));
                }
                else
                {
                    LocalSettings.SetLocalSettings("ConnectedDeviceIds", null);
                }
            }
        }

        public static List<string> DefaultSettingsSetDeviceIds
        {
            get
            {
                try
                {
                    // Uses the same JSON-string scheme as ConnectedDeviceIds, but reads the key
                    // once and reuses it.
                    var val = LocalSettings.GetLocalSettings("DefaultSettingsSetDeviceIds");
                    if (val != null)
                    {
                        return JsonDataSerializer.Deserialize<List<string>>((string)val);
                    }
                }
                catch (Exception e)
                {
                    Log.Write("Exception : " + e);
                }
                return new List<string>();
            }
            set
            {
                if (value != null)
                {
                    LocalSettings.SetLocalSettings("DefaultSettingsSetDeviceIds", JsonDataSerializer.Serialize<List<string>>(value));
                }
                else
                {
                    LocalSettings.SetLocalSettings("DefaultSettingsSetDeviceIds", null);
                }
            }
        }

        public static long ConfigutationUpdatedTicks
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("ConfigutationUpdatedTicks");
                // Stored as a boxed long like the other tick values; 0 when unset.
                return val == null ? 0L : (long)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("ConfigutationUpdatedTicks", value);
            }
        }

        public static string LastConnectedMcfDeviceId
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("LastConnectedMcfDeviceId");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                LocalSettings.SetLocalSettings("LastConnectedMcfDeviceId", value);
            }
        }

        public static string DataChangedKey
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("DataChangedKey");
                return val == null ? string.Empty : val as string;
            }
            set
            {
                // The setter only writes and must not signal, because SignalDataChanged itself
                // assigns this property and would otherwise call back into itself.
                LocalSettings.SetLocalSettings("DataChangedKey", value);
            }
        }

        public static bool IsFirstLaunch
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsFirstLaunch");
                // A missing value counts as true, so the app treats itself as on its first launch
                // until something stores false.
                return val == null || (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsFirstLaunch", value);
            }
        }

        public static bool IsAutoConnectEnabled
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsAutoConnectEnabled");
                // Also defaults to true, so auto-connect stays on until false is explicitly
                // stored.
                return val == null || (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsAutoConnectEnabled", value);
            }
        }

        public static bool IsOnboardingCompleted
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsOnboardingCompleted");
                // Defaults to false, the opposite of the two flags above; `&&` skips the cast when
                // no value is stored.
                return val != null && (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsOnboardingCompleted", value);
            }
        }

        public static bool IsRotationEnabled
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsRotationEnabled");
                return val != null && (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsRotationEnabled", value);
                // Rotation changes are signalled so that listeners on the data-changed event can
                // react to the new flag.
                SignalDataChanged("IsRotationEnabled");
            }
        }

        public static bool IsUsbEnabled
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsUsbEnabled");
                return val != null && (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsUsbEnabled", value);
                SignalDataChanged("IsUsbEnabled");
            }
        }

        public static bool IsLoopbackDriverInstalled
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsLoopbackDriverInstalled");
                return val != null && (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsLoopbackDriverInstalled", value);
            }
        }

        /// <summary>
        /// This property is read-only in this class and has no setter. It reports whatever the
        /// store holds under this key, or false when the key is absent.
        /// </summary>
        public static bool SignedInStatus
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("SignedInStatus");
                return val != null && (bool)val;
            }
        }

        public static bool IsShownSecondScreenAppTips
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("IsShownSecondScreenAppTips");
                return val != null && (bool)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("IsShownSecondScreenAppTips", value);
            }
        }

        public static int LocalBluetoothLmpVersion
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("LocalBluetoothLmpVersion");
                // The stored object must be a boxed int, which the int setter provides; 0 stands
                // for no stored version.
                return val == null ? 0 : (int)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("LocalBluetoothLmpVersion", value);
                SignalDataChanged("LocalBluetoothLmpVersion");
            }
        }

        public static int ConnectionWithoutQuavilorAccountCount
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("ConnectionWithoutQuavilorAccountCount");
                // A plain stored count with no increment helper here. A caller updates it by
                // reading it, adding to it and assigning it back.
                return val == null ? 0 : (int)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("ConnectionWithoutQuavilorAccountCount", value);
            }
        }

        public static long ShowUpdateWindows11Ticks
        {
            get
            {
                var val = LocalSettings.GetLocalSettings("ShowUpdateWindows11Ticks");
                return val == null ? 0L : (long)val;
            }
            set
            {
                LocalSettings.SetLocalSettings("ShowUpdateWindows11Ticks", value);
            }
        }


        public static List<GalaxyTabDevice> GalaxyTabDevices
        {
            get
            {
                try
                {
                    var val = LocalSettings.GetLocalSettings("GalaxyTabDevices");
                    if (val != null)
                    {
                        // Each element is rebuilt from its data-contract members on every read, so
                        // edits to one returned list do not show up in the next read.
                        return JsonDataSerializer.Deserialize<List<GalaxyTabDevice>>((string)val);
                    }
                }
                catch (Exception e)
                {
                    Log.Write("Exception : " + e);
                }
                return new List<GalaxyTabDevice>();
            }
            set
            {
                if (value != null)
                {
                    LocalSettings.SetLocalSettings("GalaxyTabDevices", JsonDataSerializer.Serialize<List<GalaxyTabDevice>>(value));
                }
                else
                {
                    LocalSettings.SetLocalSettings("GalaxyTabDevices", null);
                }
            }
        }

        public static List<PairedDevice> PairedDevices
        {
            get
            {
                try
                {
                    var val = LocalSettings.GetLocalSettings("PairedDevices");
                    if (val != null)
                    {
                        return JsonDataSerializer.Deserialize<List<PairedDevice>>((string)val);
                    }
                }
                catch (Exception e)
                {
                    Log.Write("Exception : " + e);
                }
                return new List<PairedDevice>();
            }
            set
            {
                if (value != null)
                {
                    // Serializes the whole list on every assignment, replacing whatever was stored
                    // before.
                    LocalSettings.SetLocalSettings("PairedDevices", JsonDataSerializer.Serialize<List<PairedDevice>>(value));
                }
                else
                {
                    LocalSettings.SetLocalSettings("PairedDevices", null);
                }
            }
        }

        /// <summary>
        /// Any exception from raising the signal is logged and not rethrown, so the setters that
        /// call this never fail because of it.
        /// </summary>
        public static void SignalDataChanged(string keyName)
        {
            try
            {
                // The key is stored before the signal is raised, so a handler of the
                // ApplicationData DataChanged event can read DataChangedKey to see which setting
                // triggered it. Only one key slot exists, so after two quick signals a handler
                // sees only the later key.
                DataChangedKey = keyName;
                ApplicationData.Current.SignalDataChanged();
            }
            catch (Exception e)
            {
                Log.Write("Exception : " + e.Message);
            }
        }

        public static void SetConnectedDeviceId(string id)
        {
            Log.Write("(+)");

            // This is a read-modify-write: the method fetches the stored list, appends to it, then
            // assigns it back so the JSON is rewritten. No duplicate check is made, so with ["A"]
            // stored, adding "A" stores ["A","A"].
            List<string> list = ConnectedDeviceIds;
            list.Add(id);
            ConnectedDeviceIds = list;
        }

        public static void SetDefaultSettingsSetDeviceId(string id)
        {
            Log.Write("(+)");

            var list = DefaultSettingsSetDeviceIds;
            // Appends and stores only when the id is new. With ["A"] stored, id "A" changes
            // nothing and logs nothing more, while id "B" writes ["A","B"] and logs Added.
            if (!list.Any(x => x == id))
            {
                list.Add(id);
                DefaultSettingsSetDeviceIds = list;
                Log.Write("Added");
            }
        }
    }
}
