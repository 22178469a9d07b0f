/*
 * Partial class implementing ICVPIWrapper that holds the section and field name constants used for
 * platform info lookups. getProductVersion reads the product version through
 * getRegistryValueFromSection. The nested class declares ANSI-marshalled vslib.dll entry points
 * for reading numbers, strings and booleans, writing strings, and getting the job results
 * directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace RalroNix
{
    public partial class CVPIWrapper : ICVPIWrapper
    {
        public const string CVPI_VIRTUALSERVER = "VirtualServer";
        public const string CVPI_BASE = "Base";
        public const string CVPI_IDATAAGENT = "iDataAgent";
        public const string CVPI_PRODUCT_VERSION = "sProductVersion";

        /// <summary>
        /// Passes an empty section name and an empty default to the lookup.
        /// </summary>
        public string getProductVersion()
        {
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
