/*
 * Checks Material.EqualEntity. Steels whose strength differs by 0.004 count as equal, a difference
 * of 0.5 does not, and null is never equal.
 */
using Ixdelia.BendMaster.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    public class MaterialCompareTests
    {
        /// <summary>
        /// Modulus and strain hardening stay fixed, so any difference between two materials comes
        /// from strength alone.
        /// </summary>
        static Material Steel(double strength) => new Material
        {
            EMoudle = new Parameter { Value = 210000.0 },
            Strength = new Parameter { Value = strength },
            StrainHardening = new Parameter { Value = 0.2 },
        };

        [Fact]
        public void MaterialChangesBeyondTheToleranceAreSeen()
        {
            Assert.True(Steel(400).EqualEntity(Steel(400.004)));
            Assert.False(Steel(400).EqualEntity(Steel(400.5)));
            Assert.False(Steel(400).EqualEntity(null));
        }
    }
}
