// Stand-in for the Windows Runtime types that MainForm calls. App packages are the files
// packages/FAMILYNAME of the stand-in machine (the folder WINDOWS_STANDIN), each holding its full name.
using global::System.Collections.Generic;
using global::System.IO;
using global::System.Threading.Tasks;

namespace Windows.ApplicationModel
{
    public class PackageId
    {
        public string FullName { get; internal set; }
    }

    public class Package
    {
        public PackageId Id { get; } = new PackageId();
    }
}

namespace Windows.Management.Deployment
{
    public class PackageManager
    {
        private static string PackagesFolder => Path.Combine(global::System.Environment.GetEnvironmentVariable("WINDOWS_STANDIN"), "packages");

        /// <summary>
        /// userSecurityId is ignored here; the real PackageManager looks up that user's packages.
        /// </summary>
        public IEnumerable<ApplicationModel.Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            string file = Path.Combine(PackagesFolder, packageFamilyName);
            if (File.Exists(file))
            {
                var package = new ApplicationModel.Package();
                package.Id.FullName = File.ReadAllText(file).Trim();
                yield return package;
            }
        }

        public Task RemovePackageAsync(string packageFullName)
        {
            foreach (string file in Directory.GetFiles(PackagesFolder))
            {
                if (File.ReadAllText(file).Trim() == packageFullName)
                {
                    File.Delete(file);
                }
            }
            return Task.CompletedTask;
        }
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static IReadOnlyList<string> Languages => new[] { global::System.Globalization.CultureInfo.CurrentUICulture.Name };
    }
}
