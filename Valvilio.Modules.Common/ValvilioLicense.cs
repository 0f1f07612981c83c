using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Valvilio.Modules.Common
{
    /// <summary>
    /// The modules that a set of licence keys grants for one host. A key is the Base64 text of a
    /// record (modules granted, how the host must match, host name) followed by its RSA signature;
    /// only the public key is held here, so keys are checked but never made. A 1024-bit key keeps
    /// a key within the 256 characters that the licence key table holds.
    /// </summary>
    public class ValvilioLicense
    {
        private const string PublicModulus = "vi1a2c5ZeYBzC2C+J5cBG9/fLnN4L9vf5TwEtUOeHJVH5boUv77OhuH7jxYuG0drpVeF/UNtCg1IPlOKlcVMhBP3tdIX2EKpxR11wfD+my7+CyN6Vc2znwqCMg1MK1IK0MbHQ6nB/uQ0+E+3vynFdWrqb7WlPb0T/p9DZw7k490=";
        private const int SignatureLength = 128;

        private readonly ValvilioModuleFlags _modules;

        public ValvilioLicense(string hostName, IEnumerable<string> licenseKeys)
        {
            if (licenseKeys == null) return;
            foreach (string key in licenseKeys)
            {
                _modules |= Grant(hostName, key);
            }
        }

        /// <summary>
        /// The modules granted; NeedsHost is among them when a key bound to a host matched it.
        /// </summary>
        public ValvilioModuleFlags Modules
        {
            get { return _modules; }
        }

        public override string ToString()
        {
            return _modules.ToString();
        }

        /// <summary>
        /// An empty, malformed or wrongly signed key, or one bound to another host, grants nothing.
        /// </summary>
        private static ValvilioModuleFlags Grant(string hostName, string key)
        {
            if (String.IsNullOrEmpty(key)) return ValvilioModuleFlags.None;
            try
            {
                byte[] data = Convert.FromBase64String(key.Trim());
                if (data.Length <= SignatureLength) return ValvilioModuleFlags.None;
                byte[] record = new byte[data.Length - SignatureLength];
                byte[] signature = new byte[SignatureLength];
                Array.Copy(data, record, record.Length);
                Array.Copy(data, record.Length, signature, 0, SignatureLength);

                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(PublicModulus), Exponent = new byte[] { 1, 0, 1 } });
                    if (!rsa.VerifyData(record, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) return ValvilioModuleFlags.None;
                }

                using (var reader = new BinaryReader(new MemoryStream(record), Encoding.UTF8))
                {
                    var modules = (ValvilioModuleFlags)reader.ReadInt64() & ~ValvilioModuleFlags.NeedsHost;
                    var match = (ValvilioLicenseFlags)reader.ReadInt64();
                    string keyHost = reader.ReadString();
                    if (match == ValvilioLicenseFlags.None) return modules;
                    return HostMatches(hostName ?? "", keyHost, match) ? modules | ValvilioModuleFlags.NeedsHost : ValvilioModuleFlags.None;
                }
            }
            catch (FormatException) { }
            catch (EndOfStreamException) { }
            catch (CryptographicException) { }
            return ValvilioModuleFlags.None;
        }

        private static bool HostMatches(string hostName, string keyHost, ValvilioLicenseFlags match)
        {
            var ignoreCase = StringComparison.OrdinalIgnoreCase;
            return (match.HasFlag(ValvilioLicenseFlags.SLD) && String.Equals(hostName, keyHost, ignoreCase))
                || (match.HasFlag(ValvilioLicenseFlags.TLD) && (String.Equals(hostName, keyHost, ignoreCase) || hostName.EndsWith("." + keyHost, ignoreCase)))
                || (match.HasFlag(ValvilioLicenseFlags.MachineName) && String.Equals(Environment.MachineName, keyHost, ignoreCase));
        }
    }
}
