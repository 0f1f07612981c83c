/*
 * Checks that ValvilioLicense grants no modules for a null, malformed or foreign-signed key. The
 * foreign key is built as a BinaryWriter record of module flags, license flags and a domain,
 * followed by an RSA signature, then Base64-encoded.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Valvilio.Modules.Common;
using Xunit;

namespace Valvilio.Modules.Tests
{
    public class LicenseTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("not a key")]
        [InlineData("AAAA")]
        public void EmptyOrMalformedKeyGrantsNothing(string key)
        {
            // Each key must leave the license reporting "None" rather than throwing.
            Assert.Equal("None", new ValvilioLicense("www.example.com", new[] { key }).ToString());
        }

        [Fact]
        public void KeySignedByAnotherKeyGrantsNothing()
        {
            var record = new MemoryStream();
            // The writer leaves the stream open (last argument true) so the signature can be
            // appended to the same record afterwards.
            using (var writer = new BinaryWriter(record, Encoding.UTF8, true))
            {
                writer.Write((long)ValvilioModuleFlags.StoreLocator);
                writer.Write((long)ValvilioLicenseFlags.TLD);
                writer.Write("example.com");
            }
            byte[] signature;
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                signature = rsa.SignData(record.ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            // A fresh 1024-bit key signs to 128 bytes, so exactly that many signature bytes follow
            // the record.
            Assert.Equal(128, signature.Length);
            record.Write(signature, 0, signature.Length);
            string key = Convert.ToBase64String(record.ToArray());

            var license = new ValvilioLicense("www.example.com", new[] { key });
            Assert.Equal(ValvilioModuleFlags.None, license.Modules);
        }
    }
}
