using System;
using System.Net;

namespace RalroNix
{
	/// <summary>
	/// This class is a container for static helper methods that don't fit well elsewhere
	/// </summary>
	public class CVVSWrapperUtils
	{
        /// <summary>
        /// Gets a list of string values from a huge string using delimiters for splitting.
        /// </summary>
        /// <param name="strSourceString">
        /// The string to break apart and make a string array.</param>
        /// <param name="delims">
        /// Delimiters to split the string values on.
        /// </param>
        /// <returns>
        /// Returns an array of the string values.
        /// </returns>
        static string[] getStringList(string strSourceString, char[] delims)
        {
            // Empty entries are kept, for example from "Tls12, Tls11". The matching loop skips
            // them because they match no protocol name.
            return strSourceString.Split(delims);
        }

		/// <summary>
		/// Sets Security Protocols. 
		/// </summary>
		/// <param name="securityProtocolRegName">
		/// Registry location to fetch the security protocols which needs to be set.
		/// Considering null and empty string as a valid input which means we should only 
		/// set the default security protocols and ignore security protocols from registry.
		/// </param>
		public static void SetSecurityProtocol(string securityProtocolRegName)
		{
			// Use the protocol versions chosen by the operating system by default.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

			// The value is read from the VirtualServer section.
			CVPIWrapper cvpiWrapper = new CVPIWrapper();
			string securityProtocols = cvpiWrapper.getRegistryValue(securityProtocolRegName, "");

			if (!String.IsNullOrEmpty(securityProtocols))
			{
				// SystemDefault is 0, so OR-ing other flags onto it leaves only the listed
				// protocols.
				SecurityProtocolType securityProtocolType = SecurityProtocolType.SystemDefault;

				// securityProtocol could have values in these formats - "Tls12|Tls11|Tls", "Tls12 | Tls11 | Tls", "Tls12:Tls11:Tls", "Tls12, Tls11, Tls"
				string[] securityProtocolArray = getStringList(securityProtocols, new char[] { '|', ':', ' ', ','});

				foreach (string securityProtocol in securityProtocolArray)
				{
					// The match ignores case. Names that are not recognised are skipped without
					// any message.
					if (string.Compare(securityProtocol, "Tls12", true) == 0)
					{
						securityProtocolType = securityProtocolType | SecurityProtocolType.Tls12;
					}
					else if (string.Compare(securityProtocol, "Tls11", true) == 0)
					{
						securityProtocolType = securityProtocolType | SecurityProtocolType.Tls11;
					}
					else if (string.Compare(securityProtocol, "Tls", true) == 0)
					{
						securityProtocolType = securityProtocolType | SecurityProtocolType.Tls;
					}
					else if (string.Compare(securityProtocol, "Ssl3", true) == 0)
					{
						securityProtocolType = securityProtocolType | SecurityProtocolType.Ssl3;
					}
				}

				// This is only set if the value is non-empty. If nothing matches, the result stays
				// SystemDefault.
				ServicePointManager.SecurityProtocol = securityProtocolType;
			}
		}
	}
}
