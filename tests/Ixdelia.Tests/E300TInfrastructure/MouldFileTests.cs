/*
 * Round-trips punch (UpMoudle) and die (DownMoudle) records through their stores and checks that
 * the creation time and each segment's length, type and count survive, together with the die's
 * SLength and ShiftPoint. The punch store writes XML and the die store JSON with AES; both store
 * the record under its name with a pun. or die. prefix, which is also the file name. The last test
 * checks EqualEntity on materials and moulds: small numeric differences are tolerated, names are
 * ignored, and a null value or null argument makes the result false.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.FileManager;
using Ixdelia.E300T.Infrastructure.Models;
using Xunit;

namespace Ixdelia.Tests.E300TInfrastructure
{
    [Collection("ContainerLocator")]
    public class MouldFileTests
    {
        /// <summary>
        /// Three segments with distinct lengths, types and counts, so a swapped field or changed
        /// order shows up in AssertSegments.
        /// </summary>
        static ObservableCollection<MoudleSegment> Segments() => new()
        {
            new MoudleSegment(100, SegmentType.LEFT_SEGMENT, 1),
            new MoudleSegment(12.5, SegmentType.NONE_SEGMENT, 3),
            new MoudleSegment(50, SegmentType.BOTH_SEGMENT, 1),
        };

        /// <summary>
        /// Compares by position against a fresh copy of Segments, so the read list must keep the
        /// written order.
        /// </summary>
        static void AssertSegments(ObservableCollection<MoudleSegment> read)
        {
            var written = Segments();
            Assert.Equal(written.Count, read.Count);
            for (int i = 0; i < read.Count; i++)
            {
                Assert.Equal(written[i].Length, read[i].Length);
                Assert.Equal(written[i].Type, read[i].Type);
                Assert.Equal(written[i].Count, read[i].Count);
            }
        }

        [Fact]
        public void UpMouldFileReadsBackWhatExportWrote()
        {
            using var app = new E300TApp();
            var store = FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(Path.Combine(app.Dir, "UpMoudles"));
            store.Suffix = "dld";
            var created = new DateTime(2024, 5, 6, 7, 8, 9);
            store.Save(new UpMoudle { UpMoudleName = "P88", DateTimeCreated = created, MoudleSegments = Segments() });
            // The punch named P88 is stored as pun.P88, which is also its file name.
            E300TApp.WaitSaved(store, Path.Combine(app.Dir, "UpMoudles", "pun.P88.dld"));
            store.Dispose();

            var read = FileManagerBase<UpMoudle>.CreateUpMoudleXmlManager(Path.Combine(app.Dir, "UpMoudles"));
            read.Suffix = "dld";
            var punch = Assert.Single(read.Import());
            Assert.Equal("pun.P88", punch.Name);
            // The creation time comes back exactly, seconds included.
            Assert.Equal(created, punch.DateTimeCreated);
            AssertSegments(punch.MoudleSegments);
            read.Dispose();
        }

        [Fact]
        public void DownMouldFileReadsBackWhatExportWrote()
        {
            using var app = new E300TApp();
            var store = FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(Path.Combine(app.Dir, "DownMoudles"));
            store.Suffix = "dld";
            var die = new DownMoudle { DownMoudleName = "D12", DateTimeCreated = new DateTime(2023, 1, 2, 3, 4, 5), MoudleSegments = Segments() };
            // SLength and ShiftPoint are already set on a new DownMoudle, so their Value can be
            // assigned directly.
            die.SLength.Value = 6.5;
            die.ShiftPoint.Value = 4.5;
            store.Save(die);
            // Die names get the die. prefix, so D12 is stored as die.D12.
            E300TApp.WaitSaved(store, Path.Combine(app.Dir, "DownMoudles", "die.D12.dld"));
            store.Dispose();

            var read = FileManagerBase<DownMoudle>.CreateDownMoudleJsonAesManager(Path.Combine(app.Dir, "DownMoudles"));
            read.Suffix = "dld";
            var back = Assert.Single(read.Import());
            Assert.Equal("die.D12", back.Name);
            Assert.Equal(die.DateTimeCreated, back.DateTimeCreated);
            Assert.Equal(6.5, back.SLength.Value);
            Assert.Equal(4.5, back.ShiftPoint.Value);
            AssertSegments(back.MoudleSegments);
            read.Dispose();
        }

        [Fact]
        public void EqualEntityComparesTheNeedCompareParameters()
        {
            using var app = new E300TApp();
            var pm = app.Parameters;
            Material Mat(double strength) => new()
            {
                Name = "M" + strength,
                Strength = new Parameter { Value = strength },
                EMoudle = new Parameter { Value = 210000d },
                StrainHardening = new Parameter { Value = 0.23 },
            };
            // Strength 400 and 400.004 count as equal, while 400.02 does not.
            Assert.True(Mat(400).EqualEntity(Mat(400.004)));
            Assert.False(Mat(400).EqualEntity(Mat(400.02)));
            // A null argument gives false rather than an exception.
            Assert.False(Mat(400).EqualEntity(null));
            var unset = Mat(400);
            unset.StrainHardening.Value = null;
            // A null value on one side makes the materials unequal even when every other value
            // matches.
            Assert.False(unset.EqualEntity(Mat(400)));

            var punch = new UpMoudle { UpMoudleName = "A" };
            var other = new UpMoudle { UpMoudleName = "B" };
            // Names are not compared: moulds A and B with default parameters are equal.
            Assert.True(punch.EqualEntity(other));
            other.Height.Value = 101d;
            // Height is compared, so setting it to 101 on one side breaks equality.
            Assert.False(punch.EqualEntity(other));

            var die = new DownMoudle();
            var otherDie = new DownMoudle();
            Assert.True(die.EqualEntity(otherDie));
            otherDie.VLength.Value = 16d;
            // VLength is compared on dies in the same way.
            Assert.False(die.EqualEntity(otherDie));
        }
    }
}
