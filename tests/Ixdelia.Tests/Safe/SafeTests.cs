/*
 * Checks that AesFileHelper writes text that is not readable on disk and reads it back with
 * SystemSetting.SafeKey, that a file written with another key throws on read and stays in place,
 * and that both licence loaders report an invalid licence when no licence file is present.
 */
using System;
using System.IO;
using Ixdelia.E300T.Safe;
using Xunit;

namespace Ixdelia.Tests.Safe
{
    public class SafeTests
    {
        [Fact]
        public void AesFileRoundTripsWithTheCodeKey()
        {
            var path = Path.GetTempFileName();
            AesFileHelper.Write("参数 parameters", path, SystemSetting.SafeKey, FileMode.Create);
            // The bytes on disk differ from the input text, so it was not stored in plain form.
            Assert.NotEqual("参数 parameters", File.ReadAllText(path));
            Assert.Equal("参数 parameters", AesFileHelper.ReadString(path, SystemSetting.SafeKey));
            File.Delete(path);
        }

        [Fact]
        public void FileThatDoesNotDecryptIsRefusedAndKept()
        {
            var path = Path.GetTempFileName();
            AesFileHelper.Write("data", path, "another key", FileMode.Create);
            // Reading with the wrong key throws a plain Exception, not a subtype.
            Assert.Throws<Exception>(() => AesFileHelper.ReadString(path, SystemSetting.SafeKey));
            // The failed read leaves the file where it was.
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void BothLicenceChecksRefuseWithoutLicenceFile()
        {
            var e300t = new Ixdelia.E300T.License.DefaultEnsureSafe.DefaultEnsureSafeLoadTragedy().LoadSafeTrangedy();
            var bendMaster = new Ixdelia.BendMaster.License.DefaultEnsureSafe.DefaultEnsureSafeLoadTragedy().LoadSafeTrangedy();
            Assert.False(e300t.VerifyLicense());
            Assert.False(bendMaster.VerifyLicense());
        }
    }
}
