/*
 * Checks the typed getters and setters of CVPIWrapper against a settings file written in sections.
 * Getters without a section read VirtualServer.
 */
using System.Collections.Generic;
using System.IO;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class CVPIWrapperTests
    {
        [Fact]
        public void ReadsStringsListsNumbersAndBooleans()
        {
            // The "[]" section holds sProductVersion for getProductVersion.
            // "VirtualServer\\iCommVS" is the sub-section that
            // MakeVirtualServerSubSection("iCommVS") names.
            NativeSettings.Write("[]", "sProductVersion=11.40",
                "[VirtualServer]", "Name=alpha", "Hosts=a;;b,c", "Streams=100", "Floor=-3", "UseSsl=true",
                "[VirtualServer\\iCommVS]", "Name=beta");
            var wrapper = new CVPIWrapper();

            Assert.Equal("alpha", wrapper.getRegistryValue("Name", "none"));
            Assert.Equal("none", wrapper.getRegistryValue("Missing", "none"));
            Assert.Equal("beta", wrapper.getRegistryValueFromSection(wrapper.MakeVirtualServerSubSection("iCommVS"), "Name", "none"));
            List<string> hosts = null;
            // Splitting on both ';' and ',' turns "a;;b,c" into a, b, c, with the empty piece
            // dropped.
            Assert.True(wrapper.getRegistryValue("Hosts", new[] { ';', ',' }, ref hosts));
            Assert.Equal(new[] { "a", "b", "c" }, hosts);
            List<string> missing = null;
            // A missing key returns false and leaves the list null.
            Assert.False(wrapper.getRegistryValue("Missing", new[] { ';' }, ref missing));
            Assert.Null(missing);
            int streams = 0, floor = 0, unset = 5;
            wrapper.getRegistryValue("Streams", ref streams, 1, 64);
            wrapper.getRegistryValue("Floor", ref floor, 1, 64);
            wrapper.getRegistryValue("Missing", ref unset);
            // 100 is clamped to 64 and -3 to 1; the missing key leaves unset at its prior 5.
            Assert.Equal(new[] { 64, 1, 5 }, new[] { streams, floor, unset });
            bool useSsl = false;
            wrapper.getRegistryValue("UseSsl", ref useSsl);
            Assert.True(useSsl);
            Assert.Equal("11.40", wrapper.getProductVersion());
        }

        [Fact]
        public void WrittenSettingsReadBack()
        {
            // Deleting the file makes the setters start from an empty store.
            File.Delete(NativeSettings.Path);
            var wrapper = new CVPIWrapper();

            wrapper.setRegistryValueInSection("VirtualServer", "Name", "alpha");
            wrapper.setRegistryValueInSection("Base", "Streams", "8");
            // Writing Name again replaces "alpha", so "beta" is read back.
            wrapper.setRegistryValueInSection("VirtualServer", "Name", "beta");
            // "1" reads back as true, as well as "true" above.
            wrapper.setRegistryValueInSection("VirtualServer", "UseSsl", "1");

            Assert.Equal("beta", wrapper.getRegistryValue("Name", ""));
            int streams = 0;
            wrapper.getRegistryValueFromSection("Base", "Streams", ref streams);
            Assert.Equal(8, streams);
            bool useSsl = false;
            wrapper.getRegistryValue("UseSsl", ref useSsl);
            Assert.True(useSsl);
        }

        [Fact]
        public void JobResultsDirectoryComesFromTheSettings()
        {
            NativeSettings.Write("[Base]", "JobResultsDirectory=/var/jobresults");

            Assert.Equal("/var/jobresults", new CVPIWrapper().getJobResultsDirectory());
        }
    }
}
