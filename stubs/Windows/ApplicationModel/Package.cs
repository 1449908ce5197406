// Stand-in for Windows.ApplicationModel.Package: the running app's package identity, whose
// version is taken from the version of the process's entry assembly.
using System.Reflection;

namespace Windows.ApplicationModel
{
    public sealed class Package
    {
        public static Package Current { get; } = new Package();

        public PackageId Id { get; } = new PackageId();
    }

    public sealed class PackageId
    {
        /// <summary>
        /// Throws, as a process without package identity does, when there is no entry assembly.
        /// </summary>
        public PackageVersion Version
        {
            get
            {
                global::System.Version version = Assembly.GetEntryAssembly().GetName().Version;
                return new PackageVersion
                {
                    Major = (ushort)version.Major,
                    Minor = (ushort)version.Minor,
                    Build = (ushort)version.Build,
                    Revision = (ushort)version.Revision
                };
            }
        }
    }

    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }
}
