/*
 * Exercises the licence provider through its public and private members. Reflection reaches the
 * private nested LicenseSettings type and the licence store's private status fields. The tests
 * cover a missing licence file, one that does not verify, deactivation and reactivation, block
 * checks, parsing of the licence layout, RSA signing and encryption checked against
 * RSACryptoServiceProvider, the licence key, and the defaults of an empty store. The store is one
 * instance per process, so each test reads its statuses straight after the call that sets them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using FennoRix.Security;
using IntelliLock.Licensing;
using Licensing;
using Licensing.Models;
using Licensing2;
using Xunit;

namespace FennoRix.Tests
{
    public class LicensingTests : WorkingFolder
    {
        static readonly BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic;
        static LicenseServices.License Store { get { return LicenseServices.License.GetInstance(); } }

        static LicenseStatus[] Statuses()
        {
            // Only the licence status has a getter, so the external-assembly and HDD statuses are
            // read from their private fields.
            Func<string, LicenseStatus> field = name => (LicenseStatus)typeof(LicenseServices.License).GetField(name, Members).GetValue(Store);
            return new[] { Store.e7QNuYQLn(), field("externalAssemblyStatus"), field("hddStatus") };
        }

        [Fact]
        public void WithoutALicenceFileTheCheckRefuses()
        {
            // LicenseFileName is null here, so e22xRDI8G reports LicenseFileNotFound, records it
            // as a plain check, and returns null because exceptions are off.
            Assert.Null(new DecryptingLicenseProvider().GetLicense(null, typeof(object), null, false));
            Assert.Equal(LicenseStatus.LicenseFileNotFound, Store.e7QNuYQLn());

            // With allowExceptions set, the same plain check throws LicenseException instead of
            // returning null.
            Assert.Throws<LicenseException>(() => new DecryptingLicenseProvider().GetLicense(null, typeof(object), new object(), true));
        }

        [Fact]
        public void ALicenceFileThatDoesNotVerifyIsAnInvalidSignature()
        {
            File.WriteAllBytes(Path.Combine(Folder, "made.license"), new byte[] { 4, 0, 0, 0, 1, 2, 3, 4, 65, 0, 124, 0 });
            // e22xRDI8G joins DataPath and LicenseFileName with no separator, so the separator is
            // added here.
            DecryptingLicenseProvider.DataPath = Folder + Path.DirectorySeparatorChar;
            DecryptingLicenseProvider.LicenseFileName = "made.license";
            try
            {
                Assert.Null(new DecryptingLicenseProvider().GetLicense(null, typeof(object), null, false));
                Assert.Equal(LicenseStatus.InvalidSignature, Store.e7QNuYQLn());
            }
            finally
            {
                // These are static fields, so they are reset to keep the file from showing up in
                // other tests.
                DecryptingLicenseProvider.DataPath = null;
                DecryptingLicenseProvider.LicenseFileName = null;
            }
        }

        [Fact]
        public void DeactivationWithoutALicenceGivesNoCodeAndReactivationFails()
        {
            // The test expects an empty confirmation code and all three statuses set to
            // Deactivated.
            Assert.Equal("", Activation.LicenseActivator.Deactivate());
            Assert.All(Statuses(), status => Assert.Equal(LicenseStatus.Deactivated, status));

            // Reactivation with a key must fail without changing the statuses.
            Assert.False(Activation.LicenseActivator.Reactivate("123-456"));
            Assert.All(Statuses(), status => Assert.Equal(LicenseStatus.Deactivated, status));
        }

        [Fact]
        public void AMadeUpBlockIsNeitherValidNorTransformed()
        {
            byte[] block = new byte[] { 2, 0, 0, 0, 9, 9, 1, 2, 3 };
            Assert.False(Verification.ChecksumHelper.IsValid(block));
            // A block that fails verification must give an empty array, not the bytes after the
            // prefix.
            Assert.Empty(Verification.ChecksumHelper.TransformBytes(block));
        }

        [Fact]
        public void LoadReadsTheLicenceLayoutAndTryVerifyRefusesBadBlocks()
        {
            Type type = typeof(DecryptingLicenseProvider).GetNestedType("LicenseSettings", BindingFlags.NonPublic);
            // LicenseSettings has no public constructor, so nonPublic creation is used.
            object settings = Activator.CreateInstance(type, true);
            Func<string, string> text = s => Convert.ToBase64String(Encoding.Unicode.GetBytes(s));
            string payload = "siowanc|dAEtv1wusUq0|sdowlabr|no|sxdns|7|sniu|" + text("Suite ") + "|fewe|x|drpotyUctb|" + text("LicenseProductTypeV9Xs9V|TAS|CallHome|aLnP9mLb");
            byte[] body = Encoding.Unicode.GetBytes(payload);
            // The layout is a four-byte length (3), that many bytes, then the UTF-16 body;
            // e22xRDI8G would skip 4 + 3 = 7 bytes to reach the payload.
            byte[] block = new byte[4 + 3 + body.Length];
            BitConverter.GetBytes(3).CopyTo(block, 0);
            body.CopyTo(block, 7);

            // Load parses the block without verifying it, which is why the same block fails
            // TryVerify below.
            Assert.True((bool)type.GetMethod("Load", Members).Invoke(settings, new object[] { block }));
            Func<string, object> field = name => type.GetField(name, Members).GetValue(settings);
            Assert.Equal(true, field("AllowOffline"));
            Assert.Equal(false, field("AllowTrial"));
            Assert.Equal(7, field("GraceDays"));
            Assert.Equal("Suite", field("ProductName"));
            Assert.Equal(false, field("AllowTemplates"));
            System.Collections.Hashtable properties = (System.Collections.Hashtable)field("Properties");
            // The expected keys and values pin the form in which Load stores each property.
            Assert.Equal("TAS", properties["LicenseProductType="]);
            Assert.Equal("a=b", properties["CallHome"]);

            MethodInfo tryVerify = type.GetMethod("TryVerify", Members);
            // Two bytes are too few even for the four-byte length prefix.
            Assert.False((bool)tryVerify.Invoke(settings, new object[] { new byte[] { 1, 0 } }));
            // A length prefix of 200 points past the end of this five-byte block.
            Assert.False((bool)tryVerify.Invoke(settings, new object[] { new byte[] { 200, 0, 0, 0, 1 } }));
            Assert.False((bool)tryVerify.Invoke(settings, new object[] { block }));
        }

        [Fact]
        public void RsaProviderSignsVerifiesAndEncryptsWithAGeneratedKey()
        {
            // A fresh 1024-bit key lets each result of the provider be checked against
            // RSACryptoServiceProvider with the same key.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                DecryptingLicenseProvider.RsaPkcs1Provider provider = new DecryptingLicenseProvider.RsaPkcs1Provider();
                provider.ImportParameters(rsa.ExportParameters(true));
                byte[] data = Encoding.UTF8.GetBytes("data to sign");

                byte[] md5 = MD5.Create().ComputeHash(data);
                byte[] md5Signature = provider.SignDigest(md5, DecryptingLicenseProvider.HashAlgorithmId.MD5);
                Assert.True(provider.VerifyDigest(md5, md5Signature, DecryptingLicenseProvider.HashAlgorithmId.MD5));
                // Acceptance by VerifyHash with the MD5 OID shows that SignDigest builds the
                // standard PKCS#1 DigestInfo.
                Assert.True(rsa.VerifyHash(md5, CryptoConfig.MapNameToOID("MD5"), md5Signature));

                byte[] sha1 = SHA1.Create().ComputeHash(data);
                byte[] sha1Signature = provider.SignDigest(sha1, DecryptingLicenseProvider.HashAlgorithmId.SHA1);
                Assert.True(provider.VerifyDigest(sha1, sha1Signature, DecryptingLicenseProvider.HashAlgorithmId.SHA1));
                Assert.True(rsa.VerifyHash(sha1, CryptoConfig.MapNameToOID("SHA1"), sha1Signature));
                // Flipping one bit of the digest must make the same signature fail.
                sha1[0] ^= 1;
                Assert.False(provider.VerifyDigest(sha1, sha1Signature, DecryptingLicenseProvider.HashAlgorithmId.SHA1));

                // False selects PKCS#1 v1.5 padding, matching the fOAEP argument of rsa.Decrypt.
                byte[] cipher = provider.EncryptPkcs1(data, false);
                Assert.Equal(data, provider.DecryptPkcs1(cipher, false));
                Assert.Equal(data, rsa.Decrypt(cipher, false));
                Assert.True(provider.ValidateKeyPair());
            }
        }

        [Fact]
        public void LicenceKeyDependsOnTheFlagsOnly()
        {
            // The key is computed from this machine's identifiers, so the same flags must give the
            // same key and different flags a different one.
            string key = DecryptingLicenseProvider.ComputeLicenseKey(true, true, true, true, true, true);
            Assert.Equal(key, DecryptingLicenseProvider.ComputeLicenseKey(true, true, true, true, true, true));
            Assert.NotEqual(key, DecryptingLicenseProvider.ComputeLicenseKey(false, false, false, false, false, false));
        }

        [Fact]
        public void LicenceInfoWithAnEmptyStoreHasTheDefaults()
        {
            // No test loads a licence that verifies, so the store keeps its defaults and
            // LicenseInfo falls back to them.
            LicenseInfo info = LicenseProviderBase.CreateProvider(AASecurityType.AAIntelliLock).GetLicense();

            Assert.True(info.IsActive);
            Assert.False(info.IsTrial);
            Assert.Equal(CertificateTypes.Server, info.CertificateType);
            Assert.Equal(ProductTypes.TAS, info.ProductType);
            Assert.Equal(PlayerTypes.NONE, info.PlayerType);
            Assert.Equal(1, info.Quantity);
            Assert.Equal("", info.Customer);
            Assert.False(info.IsSubscriptionType);
            Assert.False(info.IsLocked);
            Assert.Equal(0, info.DaysRemaining);
            Assert.Equal(default(DateTime), info.ExpiryDate);
        }
    }
}
