/*
 * Declares access to keyed string, list, int and bool settings, each read either from a named
 * section or without one, plus a write into a section, helpers that build subsection names, and a
 * lookup of the job results directory.
 */
using System;
using System.Collections.Generic;

namespace RalroNix
{
    public interface ICVPIWrapper
    {
        string MakeSubSection(string section, string subSection);

        string MakeVirtualServerSubSection(string subSection);

        string getRegistryValueFromSection(string section, string key, string defaultValue);
        string getRegistryValue(string key, string defaultValue);

        bool getRegistryValueFromSection(string section, string key, char[] delimiters, ref List<string> value);
        bool getRegistryValue(string key, char[] delimiters, ref List<string> value);

        void getRegistryValueFromSection(string section, string key, ref int value);

        /// <summary>
        /// Only this int read takes bounds; they default to the full Int32 range, so a caller that
        /// omits them sets no limit.
        /// </summary>
        void getRegistryValue(string key, ref int value, int min = Int32.MinValue, int max = Int32.MaxValue);

        void getRegistryValueFromSection(string section, string key, ref bool value);

        void getRegistryValue(string key, ref bool value);

        void setRegistryValueInSection(string section, string key, string value);
        
        string getJobResultsDirectory();
    }
}
