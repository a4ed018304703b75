/*
 * Finds the Sage client install folder in the current user's registry and, when it is set, loads a
 * Sage assembly from that folder and invokes its resolver by reflection. LaunchApplication just
 * runs Connect.Run. A missing key, value or file makes FindCore200 return without doing anything.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Text;

namespace Sage200_SDK_Orders
{
    class FindAssemblies
    {
        private const string REG_PATH = @"Software\Sage\MMS";
        private const string REGKEY_VALUE = "ClientInstallLocation";
        private const string DEFAULT_ASSEMBLY = "Sage.Common.dll";
        private const string ASSEMBLY_RESOLVER = "Sage.Common.Utilities.AssemblyResolver";
        private const string RESOLVER_METHOD = "GetResolver";

        public static void FindCore200()
        {
            string installLocation = string.Empty;

            RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_PATH);

            if (key != null)
            {
                Object o = key.GetValue(REGKEY_VALUE);

                if (o != null)
                {
                    // `as` gives null for a non-string value, which the IsNullOrEmpty check below
                    // treats like a missing one.
                    installLocation = o as string;
                }
                key.Close();
            }

            // Load assembly and call resolver method
            if (!string.IsNullOrEmpty(installLocation))
            {
                string assemblyPath = Path.Combine(installLocation, DEFAULT_ASSEMBLY);
                if (File.Exists(assemblyPath))
                {
                    Assembly.LoadFrom(assemblyPath).GetType(ASSEMBLY_RESOLVER).GetMethod(RESOLVER_METHOD).Invoke(null, null);
                }
            }
        }
        public static void LaunchApplication()
        {
            Connect.Run();
        }
    }
}
