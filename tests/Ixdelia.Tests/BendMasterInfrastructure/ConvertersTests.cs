/*
 * Feeds JSON text to the OPC UA product and alarm converters. Program JSON becomes a Product with
 * its material, step count and per-step targets, and steps wrapped under "$values" are read the
 * same way. On bad input the product converter throws JsonException, while the alarm converter
 * returns null.
 */
using Ixdelia.BendMaster.Infrastructure.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Ixdelia.Tests.BendMasterInfrastructure
{
    public class ConvertersTests
    {
        [Fact]
        public void ProgramInfoBecomesProductWithItsSteps()
        {
            // The program JSON comes from TcpServerTests. Its first step's Angle 90, Alpha_Y1 0.5,
            // XTargte 120 and Z1Target/Z2Target -400/400 come out as Angle, AngleCompensate1,
            // X_Targte and the two Z positions.
            var product = OPCUAProductConverter.ConvertToProduct(TcpServerTests.ProgramJson);
            Assert.Equal("Steel", product.MaterialName);
            Assert.Equal(2, product.StepNumber);
            var first = product.Steps[0];
            Assert.Equal(90.0, first.Angle.Value);
            Assert.Equal(0.5, first.AngleCompensate1.Value);
            Assert.Equal(120.0, first.X_Targte.Value);
            Assert.Equal(-400.0, first.Z1TargetPosition.Value);
            Assert.Equal(400.0, first.Z2TargetPosition.Value);
        }

        [Fact]
        public void WrappedStepsAreReadAndBadJsonIsReported()
        {
            var wrapped = @"{""Name"":""W"",""Steps"":{""$values"":[{""Index"":1,""Angle"":88}]}}";
            // The second argument is a product converted earlier, yet the result holds just the
            // one wrapped step, with angle 88.
            var product = OPCUAProductConverter.ConvertToProduct(wrapped, OPCUAProductConverter.ConvertToProduct(TcpServerTests.ProgramJson));
            Assert.Single(product.Steps);
            Assert.Equal(88.0, product.Steps[0].Angle.Value);
            Assert.Throws<JsonException>(() => OPCUAProductConverter.ConvertToProduct(@"{""Name"":""NoSteps""}"));
        }

        [Fact]
        public void AlarmPayloadBecomesAlarmParameters()
        {
            var alarms = OPCUAAlarmConverter.ConvertToAlarmParameters(@"{""$values"":[{""AlarmId"":12,""AlarmLevel"":2,""AlarmName"":""Y1 overload""}]}");
            Assert.Equal(12, Assert.Single(alarms).AlarmId);
            Assert.Equal("Y1 overload", alarms[0].NameKey);
            // Text that is not JSON gives null here, where the product converter throws for JSON
            // that lacks Steps.
            Assert.Null(OPCUAAlarmConverter.ConvertToAlarmParameters("not json"));
        }
    }
}
