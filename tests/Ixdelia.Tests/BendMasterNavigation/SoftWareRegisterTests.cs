/*
 * VerifyRegister returns false where the tests run. CheckActivationCode returns false for a dashed
 * code, a base64 string and null, without throwing.
 */
using Ixdelia.BendMaster.Infrastructure.StaticMethods;
using Xunit;

namespace Ixdelia.Tests.BendMasterNavigation
{
    public class SoftWareRegisterTests
    {
        [Fact]
        public void RegistrationRefusesWrongCodeAndMissingFile()
        {
            Assert.False(SoftWareRegisterMethod.VerifyRegister());
            Assert.False(SoftWareRegisterMethod.CheckActivationCode("1234-5678-ABCD"));
            Assert.False(SoftWareRegisterMethod.CheckActivationCode("MTIzNDU2Nzg5MDEyMzQ1Ng=="));
            Assert.False(SoftWareRegisterMethod.CheckActivationCode(null));
        }
    }
}
