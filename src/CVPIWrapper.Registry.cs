using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace RalroNix
{
    /// <summary>
    /// A C# wrapper around the shared unmanaged code that allows for retrieving registry values
    /// </summary>
    public partial class CVPIWrapper
    {
        /// <summary>
        /// Entry points in the shared native library. Every string is marshalled as a single-byte
        /// ANSI string, and each call returns true only if the native side handled the request.
        /// </summary>
        private class CVPIWrapperLinux
        {
            [DllImport("libvslib.so", EntryPoint = "VSPlatformInfoGetNumber")]
            public static extern bool VSPlatformInfoGetNumber([MarshalAs(UnmanagedType.LPStr)] string sectionName, [MarshalAs(UnmanagedType.LPStr)] string fieldName, ref uint fieldValue);

            /// <summary>
            /// The caller supplies the StringBuilder as an output buffer, and len gives its
            /// capacity. The native side must not write more than len characters into it.
            /// </summary>
            [DllImport("libvslib.so", EntryPoint = "VSPlatformInfoGetString")]
            public static extern bool VSPlatformInfoGetString([MarshalAs(UnmanagedType.LPStr)] string sectionName, [MarshalAs(UnmanagedType.LPStr)] string fieldName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fieldValue, int len);

            [DllImport("libvslib.so", EntryPoint = "VSPlatformInfoGetBoolean")]
            public static extern bool VSPlatformInfoGetBoolean([MarshalAs(UnmanagedType.LPStr)] string sectionName, [MarshalAs(UnmanagedType.LPStr)] string fieldName, ref bool fieldValue);

            [DllImport("libvslib.so", EntryPoint = "VSPlatformInfoSetString")]
            public static extern bool VSPlatformInfoSetString([MarshalAs(UnmanagedType.LPStr)] string sectionName, [MarshalAs(UnmanagedType.LPStr)] string fieldName, [MarshalAs(UnmanagedType.LPStr)] string fieldValue, int len);

            [DllImport("libvslib.so", EntryPoint = "VSPlatformInfoGetJobResultsDirectory")]
            public static extern bool VSPlatformInfoGetJobResultsDirectory([MarshalAs(UnmanagedType.LPStr)] StringBuilder fieldValue, int len);
        }

        public CVPIWrapper()
        {
        }

        public string MakeSubSection(string section, string subSection)
        {
            // MakeSubSection("VirtualServer", "iCommVS") gives "VirtualServer\iCommVS".
            return section + "\\" + subSection;
        }

        public string MakeVirtualServerSubSection(string subSection)
        {
            return CVPI_VIRTUALSERVER + "\\" + subSection;
        }

        /// <summary>
        /// Gets a registry value as a string
        /// </summary>
        /// <param name="section">The section the key is located</param>
        /// <param name="key">The key to retrieve</param>
        /// <param name="defaultValue">The value to use if no value is set for the key</param>
        /// <returns></returns>
        public string getRegistryValueFromSection(string section, string key, string defaultValue)
        {
            // The buffer holds at most 1024 characters. A longer value cannot be returned in full.
            int length = 1024;
            // The buffer starts out holding defaultValue. If the native call leaves it untouched,
            // for example when the key is missing, the default is returned as is.
            System.Text.StringBuilder sbValue = new System.Text.StringBuilder(defaultValue, length);
            try
            {
                // The bool result is ignored. A lookup that fails is only noticed by the buffer
                // still holding its starting text.
                if (EvDebugWrapperNative.IsLinux())
                {
                    CVPIWrapperLinux.VSPlatformInfoGetString(section, key, sbValue, length);
                }
                else
                {
                    CVPIWrapperWindows.VSPlatformInfoGetString(section, key, sbValue, length);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the interop call, such as a missing library or entry point, are
                // written to the console and not passed on. The caller then gets the default
                // value.
                Console.WriteLine("Exception - {0}", e.ToString());
            }
            return sbValue.ToString();
        }

        /// <summary>
        /// Gets a registry value as a string
        /// </summary>
        /// <param name="key">The key to retrieve</param>
        /// <param name="defaultValue">The value to use if no value is set for the key</param>
        /// <returns></returns>
        public string getRegistryValue(string key, string defaultValue)
        {
            return getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, defaultValue);
        }

        /// <summary>
        /// Gets a registry value as a string list
        /// </summary>
        /// <param name="section">The section the key is located</param>
        /// <param name="key">The key to retrieve</param>
        /// <param name="delimiters">The separator between entries in the key's string</param>
        /// <param name="value">Out param with the value</param>
        /// <returns>True if the value was set, false if not</returns>
        public bool getRegistryValueFromSection(string section, string key, char[] delimiters, ref List<string> value)
        {
            // Passing "" as the default means that an unset key and a key set to an empty string
            // look the same here, and both return false.
            string registryValue = getRegistryValueFromSection(section, key, "");
            if (string.IsNullOrEmpty(registryValue))
            {
                return false;
            }

            if (value == null)
            {
                // A null list is created here. An existing list is appended to, not cleared, so
                // calling this twice with the same list gives duplicate entries.
                value = new List<string>();
            }
            // Empty entries are dropped. For example "a,,b" split on ',' gives ["a", "b"].
            value.AddRange(registryValue.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            return true;
        }

        /// <summary>
        /// Gets a registry value as a string list
        /// </summary>
        /// <param name="key">The key to retrieve</param>
        /// <param name="delimiters">The separator between entries in the key's string</param>
        /// <param name="value">Out param with the value</param>
        /// <returns>True if the value was set, false if not</returns>
        public bool getRegistryValue(string key, char[] delimiters, ref List<string> value)
        {
            return getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, delimiters, ref value);
        }

        /// <summary>
        /// Gets a registry value as an int
        /// </summary>
        /// <param name="section">The section the key is located</param>
        /// <param name="key">The key to retrieve</param>
        /// <param name="value">Out param with the value</param>
        public void getRegistryValueFromSection(string section, string key, ref int value)
        {
            // The current value goes in as the default. A negative int keeps its bits through this
            // cast, so for example -1 passes in as 4294967295 and comes back as -1.
            uint uintValue = (uint)value;
            try
            {
                if (EvDebugWrapperNative.IsLinux())
                {
                    CVPIWrapperLinux.VSPlatformInfoGetNumber(section, key, ref uintValue);
                }
                else
                {
                    CVPIWrapperWindows.VSPlatformInfoGetNumber(section, key, ref uintValue);
                }
                // Assigned only if the native call does not throw. Stored values above
                // int.MaxValue come back negative after this cast.
                value = (int)uintValue;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        //Gets a number (unsigned int) from the registry in a generic way. Hiding the parameterization of where it's located (have to tell it section name).
        public void getRegistryValue(string key, ref int value, int min = int.MinValue, int max = int.MaxValue)
        {
            getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, ref value);
            // Clamping only happens when the caller gives a bound. With the default bounds the
            // value is passed through unchanged.
            if (min > int.MinValue || max < int.MaxValue)
            {
                // Only values above max or below min are changed. For example, min=1 and max=10
                // turn 25 into 10 and -3 into 1.
                if (value > max)
                {
                    value = max;
                }
                else if (value < min)
                {
                    value = min;
                }
            }
        }

        /// <summary>
        /// Gets a registry value as a bool
        /// </summary>
        /// <param name="section">The section the key is located</param>
        /// <param name="key">The key to retrieve</param>
        /// <param name="value">Out param with the value</param>
        public void getRegistryValueFromSection(string section, string key, ref bool value)
        {
            try
            {
                // The native side writes straight into value. If it does nothing, the caller's
                // value stays as the default.
                if (EvDebugWrapperNative.IsLinux())
                {
                    CVPIWrapperLinux.VSPlatformInfoGetBoolean(section, key, ref value);
                }
                else
                {
                    CVPIWrapperWindows.VSPlatformInfoGetBoolean(section, key, ref value);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        /// <summary>
        /// Gets a registry value as a bool
        /// </summary>
        /// <param name="key">The key to retrieve</param>
        /// <param name="value">Out param with the value</param>
        public void getRegistryValue(string key, ref bool value)
        {
            getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, ref value);
        }

        /// <summary>
        /// Sets a registry value in a section
        /// </summary>
        /// <param name="section">The section the key is located</param>
        /// <param name="key">The key to set</param>
        /// <param name="value">The new value to use</param>
        public void setRegistryValueInSection(string section, string key, string value)
        {
            // This length is the number of characters. Non-ASCII text can take more bytes once it
            // is marshalled as ANSI. A null value throws here, before the try block.
            int length = value.Length;
            try
            {
                if (EvDebugWrapperNative.IsLinux())
                {
                    CVPIWrapperLinux.VSPlatformInfoSetString(section, key, value, length);
                }
                else
                {
                    CVPIWrapperWindows.VSPlatformInfoSetString(section, key, value, length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        public string getJobResultsDirectory()
        {
            int length = 1024;
            // Unlike the registry reads, there is no default. A failed call returns an empty
            // string.
            System.Text.StringBuilder sbValue = new System.Text.StringBuilder(length);
            try
            {
                if (EvDebugWrapperNative.IsLinux())
                {
                    CVPIWrapperLinux.VSPlatformInfoGetJobResultsDirectory(sbValue, length);
                }
                else
                {
                    CVPIWrapperWindows.VSPlatformInfoGetJobResultsDirectory(sbValue, length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
            return sbValue.ToString();
        }
    }
}
