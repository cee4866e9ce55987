// Stand-in for WMI's System.Management, for Win32_Service objects alone. A service is the file
// services/NAME of the stand-in machine (the folder WINDOWS_STANDIN), holding its PathName.
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string name;
        private string pathName;

        public ManagementObject(string path)
        {
            name = Regex.Replace(Regex.Match(path, @"^Win32_Service\.Name='(.*)'$").Groups[1].Value, @"\\(.)", "$1");
        }

        public void Get()
        {
            pathName = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("WINDOWS_STANDIN"), "services", name)).Trim();
        }

        public object this[string propertyName] => propertyName == "PathName" ? pathName : null;
    }
}
