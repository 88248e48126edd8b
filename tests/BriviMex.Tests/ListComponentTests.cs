/*
 * Solves the list and data components the way the host does. Host.Solve takes semicolon-separated
 * text inputs, and SolveGoo is used when the first input must carry typed numbers or points.
 * Outputs are read as flat values or, through Branches, as one comma-joined string per branch.
 * Menu items are clicked with Example.Program.ClickMenu and outputs are added with
 * Example.Program.AddParameter, after which the tests read the changed outputs.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The list and data components of issue 4, solved as the host solves them.</summary>
    public class ListComponentTests
    {
        /// <summary>Solves a component whose first input gets typed values, as a number or point parameter would pass them.</summary>
        static GH_Component SolveGoo(string className, params object[] items)
        {
            var c = Example.Program.CreateComponent(Host.PlugIn, className);
            var source = new Param_GenericObject();
            source.SetPersistentData(items);
            Host.Document.AddObject(source, false);
            Host.Document.AddObject(c, false);
            // Only the first input is wired to the generic parameter, and the other inputs keep
            // their own values. The component and its source are added to the document before the
            // solution runs.
            c.Params.Input[0].AddSource(source);
            Host.Document.NewSolution(false);
            return c;
        }

        /// <summary>
        /// An empty branch gives an empty string, which is how the empty groups of
        /// RandomPartitionList show up.
        /// </summary>
        static string[] Branches(GH_Component c, int output) =>
            c.Params.Output[output].VolatileData.Paths.Select(p => string.Join(",", c.Params.Output[output].VolatileData.get_Branch(p).Cast<object>())).ToArray();

        /// <summary>
        /// The end is included. Step 2 from 1 to 4 takes b and d, and step -1 from 4 to 1 walks
        /// backwards.
        /// </summary>
        [Theory]
        [InlineData("1", "4", "1", "b,c,d,e")]
        [InlineData("1", "4", "2", "b,d")]
        [InlineData("4", "1", "-1", "e,d,c,b")]
        public void SliceListTakesStartToInclusiveEndByStep(string start, string end, string step, string expected)
        {
            var c = Host.Solve("SliceList", "a;b;c;d;e;f", start, end, step);
            Assert.Equal(expected.Split(','), Host.Out(c, 0));
        }

        [Fact]
        public void SliceListGivesNothingWhenStartIsEnd()
        {
            // Start equal to end gives an empty output here, while the library's
            // TryGetIntervalData2 throws for the same case.
            var c = Host.Solve("SliceList", "a;b;c", "1", "1", "1");
            Assert.Empty(Host.Out(c, 0));
        }

        [Fact]
        public void RandomIntGivesSeededDistinctIntegersOrDoublesFromTheMenu()
        {
            var c = Host.Solve("Random_Int");
            var ints = Host.OutValues<object>(c, 0);
            Assert.Equal(2, ints.Distinct().Count());
            Assert.All(ints, v => Assert.InRange(Assert.IsType<int>(v), 0, 19));
            // A second solve with the default inputs gives the same two integers, so the seed is
            // fixed.
            Assert.Equal(ints, Host.OutValues<object>(Host.Solve("Random_Int"), 0));

            // After ToolStay the message reads toolAutomatic and the outputs become two doubles in
            // the range 0 to 20.
            Example.Program.ClickMenu(c, "ToolStay");
            Assert.Equal("toolAutomatic", c.Message);
            var doubles = Host.OutValues<object>(c, 0);
            Assert.Equal(2, doubles.Count);
            Assert.All(doubles, v => Assert.InRange(Assert.IsType<double>(v), 0.0, 20.0));
        }

        [Fact]
        public void RandomIntGivesAnEmptyListForACountBelowOne()
        {
            // A count of 0 gives an empty list and no error.
            var c = Host.Solve("Random_Int", "-", "0");
            Assert.Empty(Host.Out(c, 0));
        }

        [Fact]
        public void RandomPartitionListSplitsBySeededRatios()
        {
            var c = Host.Solve("RandomPartitionList", "x0;x1;x2;x3;x4;x5;x6;x7;x8;x9", "1;1;1", "2");
            Assert.Equal(new[] { "x7,x4,x1", "x9,x3,x8", "x2,x0,x5,x6" }, Branches(c, 0));
            // The index output gives the item numbers of the first output, group by group.
            Assert.Equal(new[] { "7,4,1", "9,3,8", "2,0,5,6" }, Branches(c, 1));
            // Groups whose share floors to zero come out empty.
            Assert.Equal(new[] { "", "", "b,a" }, Branches(Host.Solve("RandomPartitionList", "a;b", "1;1;1", "2"), 0));
            Assert.Equal(new[] { "c,b,a", "" }, Branches(Host.Solve("RandomPartitionList", "a;b;c", "1;0", "2"), 0));
        }

        [Fact]
        public void DeleteDupDataRemovesOrGroupsNumbersRoundedToSixDecimals()
        {
            // 1.0000001 rounds to 1.0 at six decimals, so it counts as a duplicate. The kept
            // indexes are 0, 1 and 3.
            var c = SolveGoo("DeleteDupData", 1.0, 2.0, 1.0000001, 3.0, 2.0);
            Assert.Equal(new[] { 1.0, 2, 3 }, Host.OutValues<double>(c, 0));
            Assert.Equal(new[] { 0, 1, 3 }, Host.OutValues<int>(c, 1));

            Example.Program.ClickMenu(c, "Parallel Computing"); // the serial path keeps the groups in first-seen order
            // Delete Duplicates switches to grouping. The message becomes DupGroup, and each group
            // becomes one branch.
            Example.Program.ClickMenu(c, "Delete Duplicates");
            Assert.Equal("DupGroup", c.Message);
            Assert.Equal(new[] { "1,1", "2,2", "3" }, Branches(c, 0));
            Assert.Equal(new[] { "0,2", "1,4", "3" }, Branches(c, 1));
        }

        [Fact]
        public void DeleteDupDataRemovesDuplicateTextsAndPoints()
        {
            Assert.Equal(new[] { "a", "b", "c" }, Host.Out(Host.Solve("DeleteDupData", "a;b;a;c;b"), 0));
            // The points differ only by 1e-7 in z, so they count as equal, and the kept indexes
            // are 0 and 2.
            var c = SolveGoo("DeleteDupData", new Point3d(1, 2, 3), new Point3d(1, 2, 3.0000001), new Point3d(0, 0, 0));
            Assert.Equal(new[] { 0, 2 }, Host.OutValues<int>(c, 1));
        }

        [Fact]
        public void DeleteDupDataRejectsMixedTextAndNumbers()
        {
            // A number and a text in one list give no output and an error message.
            var c = SolveGoo("DeleteDupData", 1.0, "a");
            Assert.Empty(Host.Out(c, 0));
            Assert.Contains(c.Messages, m => m.Level == GH_RuntimeMessageLevel.Error && m.Text.StartsWith("Data type not supported"));
        }

        [Fact]
        public void ListStatisticsGivesRangeAndTheOutputsAddedByPlus()
        {
            // Five items give a range of 4. Adding four outputs brings Indices 0..4, Medium 2, Min
            // 0 and Max 4.
            var c = Host.Solve("List_Statistics", "a;b;c;d;e");
            Assert.Equal(new[] { 4 }, Host.OutValues<int>(c, 0));
            for (int i = 0; i < 4; i++) Example.Program.AddParameter(c, "output");
            Host.Resolve(c);
            Assert.Equal(new[] { "Range", "Indices", "Medium", "Min", "Max" }, c.Params.Output.ConvertAll(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Host.OutValues<int>(c, 1));
            Assert.Equal(new[] { 2 }, Host.OutValues<int>(c, 2));
            Assert.Equal(new[] { 0 }, Host.OutValues<int>(c, 3));
            Assert.Equal(new[] { 4 }, Host.OutValues<int>(c, 4));
        }

        [Fact]
        public void ListStatisticsTakesNoSixthOutputAndNoneBeforeRange()
        {
            var c = Host.Solve("List_Statistics", "a;b");
            var v = (IGH_VariableParameterComponent)c;
            // Nothing can be inserted before Range, and no input can be inserted at slot 1.
            Assert.False(v.CanInsertParameter(GH_ParameterSide.Output, 0));
            Assert.False(v.CanInsertParameter(GH_ParameterSide.Input, 1));
            for (int i = 0; i < 4; i++) Example.Program.AddParameter(c, "output");
            // Four added outputs fill all five slots, so a fifth added output throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Example.Program.AddParameter(c, "output"));
        }

        [Fact]
        public void ListStatisticsInsertsAMissingOutputAtATakenSlot()
        {
            var c = Host.Solve("List_Statistics", "a;b");
            Example.Program.AddParameter(c, "output");
            var v = (IGH_VariableParameterComponent)c;
            // With Indices already at slot 1, inserting there creates Medium, the next output that
            // is missing.
            Assert.True(v.CanInsertParameter(GH_ParameterSide.Output, 1));
            Assert.Equal("Medium", v.CreateParameter(GH_ParameterSide.Output, 1).Name);
        }
    }
}
