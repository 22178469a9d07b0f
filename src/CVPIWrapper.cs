using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace RalroNix
{
    /// <summary>
    /// Wraps vslib.dll platform-info calls. The native bool results are ignored; exceptions such as
    /// a missing DLL are printed to the console and the default or incoming value is kept.
    /// </summary>
    public class CVPIWrapper : ICVPIWrapper
    {
        public const string CVPI_VIRTUALSERVER = "VirtualServer";
        public const string CVPI_BASE = "Base";
        public const string CVPI_IDATAAGENT = "iDataAgent";
        public const string CVPI_PRODUCT_VERSION = "sProductVersion";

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

        //section - vs, VirtualServer\iCommVS
        //key - regkey name
        //defaultValue - if the key is not found
        public string getRegistryValueFromSection(string section, string key, string defaultValue )
        {
            int len = 1024;
            // The buffer is seeded with defaultValue, so the default comes back if the native side
            // leaves it untouched; len tells the native side the buffer size.
            StringBuilder result = new StringBuilder(defaultValue, len);
            try
            {
                CVPIWrapperWindows.VSPlatformInfoGetString(section, key, result, len);
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
            return result.ToString();
        }

        public string getRegistryValue( string key, string defaultValue )
        {
            return getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, defaultValue);
        }

        /// <summary>
        /// For an empty or missing value, returns false and leaves the list untouched. Otherwise it
        /// creates the list if null and appends without clearing. "a;;b" split on ';' adds "a" and
        /// "b".
        /// </summary>
        public bool getRegistryValueFromSection(string section, string key, char[] delimiters, ref List<string> value)
        {
            var result = getRegistryValueFromSection(section, key, "");
            if (String.IsNullOrEmpty(result))
            {
                return false;
            }

            if (value == null)
            {
                value = new List<string>();
            }
            value.AddRange(result.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            return true;
        }

        public bool getRegistryValue( string key, char[] delimiters, ref List<string> value )
        {
            return getRegistryValueFromSection( CVPI_VIRTUALSERVER, key, delimiters, ref value);
        }

        public void getRegistryValueFromSection(string section, string key, ref int value )
        {
            // The incoming value doubles as the default. In an unchecked context -1 becomes
            // 4294967295 and converts back to -1.
            uint temp = (uint)value;
            try
            {
                CVPIWrapperWindows.VSPlatformInfoGetNumber(section, key, ref temp);
                // Assigned only if the native call does not throw.
                value = (int)temp;
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        //Gets a number (unsigned int) from the registry in a generic way. Hiding the parameterization of where it's located (have to tell it section name).
        public void getRegistryValue(string key, ref int value, int min = Int32.MinValue, int max = Int32.MaxValue)
        {
            getRegistryValueFromSection( CVPI_VIRTUALSERVER, key, ref value);
            // With min 1 and max 64, a stored 100 gives 64. Stored numbers above Int32.MaxValue
            // arrive negative and so clamp to min.
            if (value > max) value = max;//overkill, but in case GetNumber ignores the upper bound
            else if (value < min) value = min;
        }

        public void getRegistryValueFromSection(string section, string key, ref bool value)
        {
            try
            {
                // The incoming value acts as the default and is kept on exception.
                CVPIWrapperWindows.VSPlatformInfoGetBoolean(section, key, ref value);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        public void getRegistryValue(string key, ref bool value)
        {
            getRegistryValueFromSection(CVPI_VIRTUALSERVER, key, ref value);
        }

        public void setRegistryValueInSection( string section, string key, string value )
        {
            // value must not be null, because Length is read outside the try.
            int len = value.Length;
            try
            {
                CVPIWrapperWindows.VSPlatformInfoSetString( section, key, value, len);
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        public string getJobResultsDirectory()
        {
            int len = 1024;
            // Empty string if the native call fails or writes nothing.
            StringBuilder result = new StringBuilder(len);
            try
            {
                CVPIWrapperWindows.VSPlatformInfoGetJobResultsDirectory(result, len);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
            return result.ToString();
        }
        public string getProductVersion()
        {
            // Uses an empty section name.
            return getRegistryValueFromSection("", CVPI_PRODUCT_VERSION, "");
        }
        
        class CVPIWrapperWindows
        {
            [DllImport("vslib.dll", EntryPoint="VSPlatformInfoGetNumber")]
            public static extern bool VSPlatformInfoGetNumber([MarshalAs(UnmanagedType.LPStr)]string sectionName, [MarshalAs(UnmanagedType.LPStr)]string fieldName, ref uint fieldValue);
            [DllImport("vslib.dll", EntryPoint="VSPlatformInfoGetString")]
            public static extern bool VSPlatformInfoGetString([MarshalAs(UnmanagedType.LPStr)]string sectionName, [MarshalAs(UnmanagedType.LPStr)]string fieldName, [MarshalAs(UnmanagedType.LPStr)]StringBuilder fieldValue, int len);
            [DllImport("vslib.dll", EntryPoint = "VSPlatformInfoGetBoolean")]
            public static extern bool VSPlatformInfoGetBoolean([MarshalAs(UnmanagedType.LPStr)]string sectionName, [MarshalAs(UnmanagedType.LPStr)]string fieldName, ref bool fieldValue);
            [DllImport("vslib.dll", EntryPoint="VSPlatformInfoSetString")]
            public static extern bool VSPlatformInfoSetString([MarshalAs(UnmanagedType.LPStr)]string sectionName, [MarshalAs(UnmanagedType.LPStr)]string fieldName, [MarshalAs(UnmanagedType.LPStr)]string fieldValue, int len);
            [DllImport("vslib.dll", EntryPoint="VSPlatformInfoGetJobResultsDirectory")]
            public static extern bool VSPlatformInfoGetJobResultsDirectory([MarshalAs(UnmanagedType.LPStr)]StringBuilder fieldValue, int len);
        }
    }
}
