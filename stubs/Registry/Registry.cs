// Stand-in for the Windows registry (Microsoft.Win32 Registry.CurrentUser is null on .NET for Linux):
// the values the game keeps there live in a file, <local application data>/OrbitronRevolution/registry.txt,
// or in $ORBITRON_REGISTRY_DIR (else $ORBITRON_SAVE_DIR) when set. One line per value: key\name, type, value.
// Compiled into the game from source, so it takes the framework's type's place (warning CS0436).
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey CurrentUser = new RegistryKey("");
    }

    public class RegistryKey
    {
        private static Dictionary<string, object> mValues;
        private static string mValuesFilePath;
        private readonly string mPath;

        internal RegistryKey(string path)
        {
            mPath = path;
        }

        public RegistryKey OpenSubKey(string name)
        {
            // A key is found only when some stored value lies under it, so a key made by
            // CreateSubKey but still without values gives null here, unlike the Windows registry,
            // where an empty key still opens.
            string path = SubPath(name);
            foreach (string full_name in Values.Keys)
            {
                if (full_name.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase))
                {
                    return new RegistryKey(path);
                }
            }
            return null;
        }

        /// <summary>
        /// Nothing is stored until SetValue, unlike the Windows registry, which creates the key at
        /// once.
        /// </summary>
        public RegistryKey CreateSubKey(string name)
        {
            return new RegistryKey(SubPath(name));
        }

        public object GetValue(string name, object defaultValue)
        {
            object value;
            return Values.TryGetValue(mPath + "\\" + name, out value) ? value : defaultValue;
        }

        public void SetValue(string name, object value)
        {
            Values[mPath + "\\" + name] = (value is int) ? value : value.ToString();

            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                lines.Add(pair.Key + "\t" + ((pair.Value is int) ? "int" : "string") + "\t" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        public void Close()
        {
        }

        private string SubPath(string name)
        {
            return (mPath.Length == 0) ? name : mPath + "\\" + name;
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                // read again when the file is another one (the folder's variable changed)
                if (mValues == null || mValuesFilePath != FilePath)
                {
                    mValuesFilePath = FilePath;
                    mValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] fields = line.Split('\t', 3);
                            if (fields.Length == 3)
                            {
                                mValues[fields[0]] = (fields[1] == "int") ? (object)int.Parse(fields[2]) : fields[2];
                            }
                        }
                    }
                }
                return mValues;
            }
        }

        private static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("ORBITRON_REGISTRY_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Environment.GetEnvironmentVariable("ORBITRON_SAVE_DIR");
                }
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "OrbitronRevolution");
                }
                return Path.Combine(dir, "registry.txt");
            }
        }
    }
}
