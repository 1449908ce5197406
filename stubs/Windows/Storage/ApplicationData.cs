// Stand-in for Windows.Storage.ApplicationData: the app's local settings, kept in a file in a folder
// of this stand-in's under the user's local application data, so that a new process reads what the
// last one wrote, with the values' types (long, int, bool, string) kept; and DataChanged, which
// SignalDataChanged raises in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();

        public event TypedEventHandler<ApplicationData, object> DataChanged;

        public void SignalDataChanged()
        {
            DataChanged?.Invoke(this, null);
        }
    }

    public sealed class ApplicationDataContainer
    {
        /// <summary>
        /// Read from the file on each call, so that it holds what was last written, by this process
        /// or another, in the folder the user's local application data names now.
        /// </summary>
        public IPropertySet Values
        {
            get { return new ApplicationDataContainerSettings(); }
        }
    }

    /// <summary>
    /// The settings as read from the file; setting a value through the indexer, or removing one,
    /// writes the file again.
    /// </summary>
    public sealed class ApplicationDataContainerSettings : Dictionary<string, object>, IPropertySet
    {
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        private readonly string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsStorageApplicationData", "LocalSettings.xml");

        internal ApplicationDataContainerSettings()
        {
            if (File.Exists(filePath))
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)Serializer.ReadObject(stream))
                    {
                        Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        object IDictionary<string, object>.this[string key]
        {
            get { return this[key]; }
            set
            {
                this[key] = value;
                Save();
            }
        }

        bool IDictionary<string, object>.Remove(string key)
        {
            bool removed = Remove(key);
            if (removed)
            {
                Save();
            }
            return removed;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            using (FileStream stream = File.Create(filePath))
            {
                Serializer.WriteObject(stream, new Dictionary<string, object>(this));
            }
        }
    }
}
