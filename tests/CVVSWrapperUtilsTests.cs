/*
 * The setting holds comma-separated protocol names that are OR-ed into
 * ServicePointManager.SecurityProtocol.
 */
using System.Net;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class CVVSWrapperUtilsTests
    {
        [Fact]
        public void SecurityProtocolsComeFromTheSetting()
        {
            NativeSettings.Write("[VirtualServer]", "TlsProtocols=Tls12, Tls11");

            CVVSWrapperUtils.SetSecurityProtocol("TlsProtocols");
            Assert.Equal(SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11, ServicePointManager.SecurityProtocol);

            // SecurityProtocol is process-wide, so a missing setting must reset it to
            // SystemDefault rather than keep Tls12|Tls11.
            CVVSWrapperUtils.SetSecurityProtocol("Missing");
            Assert.Equal(SecurityProtocolType.SystemDefault, ServicePointManager.SecurityProtocol);
        }
    }
}
