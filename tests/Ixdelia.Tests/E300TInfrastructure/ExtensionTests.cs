/*
 * Checks the Parameter extensions that show values and ranges in the units saved in TheApp, the
 * bit helpers on int parameters, and the string and ParameterCommand helpers. The unit-dependent
 * checks run inside an E300TApp so the settings with the chosen length and pressure units are
 * registered; the bit and string checks need no environment.
 */
using System;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    [Collection("ContainerLocator")]
    public class ExtensionTests
    {
        [Fact]
        public void DisplayValueRangeTextAndCheckFollowTheUnits()
        {
            using (new E300TApp())
            {
                var speed = E300TApp.P(ParameterCommand.Thickness, 1250d, 0d, 50d);
                speed.Rate = 100;
                // Rate divides the stored value for display: 1250 / 100 shows as 12.5.
                Assert.Equal(12.5, speed.GetDisplayValue());
                // The range uses Min and Max as stored, with Rate not applied, followed by the mm
                // unit of the default settings.
                Assert.Equal("[0,50] mm", speed.GetRangeText());
                var check = speed.GetCheck();
                // The upper bound itself passes; anything above it, or text that is not a number,
                // fails.
                Assert.True(check("50"));
                Assert.False(check("50.01"));
                Assert.False(check("abc"));
                // Without Min and Max there is no range, so no check function is returned.
                Assert.Null(E300TApp.P(ParameterCommand.Thickness, 1d).GetCheck());
            }
            using (new E300TApp(LengthUnit.inch, PressureUnit.ton))
            {
                var length = E300TApp.P(ParameterCommand.Thickness, 1d, 100d, 250d, "mm/s");
                // With inch settings each mm bound is converted, 100 to 3.94 and 250 to 9.85, and
                // the per-second part of the unit is kept.
                Assert.Equal("[3.94,9.85] inch/s", length.GetRangeText(ParameterSpecialType.Length));
                var check = length.GetCheck(ParameterSpecialType.Length);
                Assert.True(check("9.85"));
                Assert.False(check("9.86"));
                var force = E300TApp.P(ParameterCommand.Thickness, 1d, 0d, 1000d, "kN");
                // With ton settings 1000 kN shows as 101.94, and the pressure range keeps two
                // decimals even for the zero bound.
                Assert.Equal("[0.00,101.94] ton", force.GetRangeText(ParameterSpecialType.Pressure));
                // The check compares against the converted bound, so 101.9 passes and 102 fails.
                Assert.True(force.GetCheck(ParameterSpecialType.Pressure)("101.9"));
                Assert.False(force.GetCheck(ParameterSpecialType.Pressure)("102"));
            }
        }

        [Fact]
        public void BitHelpersWorkOnIntParametersOnly()
        {
            var word = new Parameter { ParameterType = typeof(int), Value = 0 };
            word.SetOn(1);
            word.SetOn(4);
            // Bit numbers start at 1: bits 1 and 4 give 1 + 8 = 9.
            Assert.Equal(9, word.Value);
            word.Reverse(1);
            word.SetOff(4);
            word.Reverse(32);
            // Reverse(1) clears bit 1, SetOff(4) clears bit 4, and Reverse(32) sets the sign bit,
            // leaving int.MinValue.
            Assert.Equal(int.MinValue, word.Value);
            Assert.Equal(1, word.GetBit(32));
            // The bit string runs from bit 32 down in groups of four, each group followed by a
            // space, the last one included.
            Assert.Equal("1000 0000 0000 0000 0000 0000 0000 0000 ", word.GetBitString());
            var real = new Parameter { ParameterType = typeof(double), Value = 1d };
            real.SetOn(2);
            // On a double parameter SetOn leaves the value unchanged and GetBitArray returns null.
            Assert.Equal(1d, real.Value);
            Assert.Null(real.GetBitArray());
        }

        [Fact]
        public void StringAndCommandExtensions()
        {
            // The value is rounded to the given number of decimals: 2.345 gives 2.35, and the
            // string "-2.345" gives -2.35.
            Assert.Equal("2.35", "".GetPointString(2.345, 2));
            Assert.Equal("-2.35", "".GetPointString("-2.345", 2));
            // Missing decimals are padded with zeros, and 0 decimals gives a whole number.
            Assert.Equal("5.000", "".GetPointString(5, 3));
            // The underscore variant cuts off instead of rounding: 3.149 gives 3.14.
            Assert.Equal("3.14", ""._GetPointString("3.149", 2));
            Assert.Equal("3", "".GetPointString(3.4, 0));
            // Only the final _0 part is dropped; the earlier underscores stay.
            Assert.Equal("19W主角_7", "19W主角_7_0".GetKeyNoStepIndex());
            // Index 5 maps from the _0 command to the _4 one; a command without an index comes
            // back unchanged.
            Assert.Equal(ParameterCommand.DestPosY1_4, ParameterCommand.DestPosY1_0.GetTargetIndexCommand(5));
            Assert.Equal(ParameterCommand.Thickness, ParameterCommand.Thickness.GetTargetIndexCommand(5));
            // Equal treats commands of one family with different indexes as equal.
            Assert.True(ParameterCommand.DestPosY1_3.Equal(ParameterCommand.DestPosY1_0));
        }
    }
}
