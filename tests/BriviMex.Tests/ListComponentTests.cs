using System;
using Grasshopper.Kernel;
using Xunit;

namespace BriviMex.Tests
{
    /// <summary>The list and data components of issue 4, solved as the host solves them.</summary>
    public class ListComponentTests
    {
        [Fact]
        public void ListStatisticsGivesRangeAndTheOutputsAddedByPlus()
        {
            var c = Host.Solve("List_Statistics", "a;b;c;d;e");
            Assert.Equal(new[] { 4 }, Host.OutValues<int>(c, 0));
            for (int i = 0; i < 4; i++) Example.Program.AddParameter(c, "output");
            Host.Resolve(c);
            Assert.Equal(new[] { "Range", "Indices", "Medium", "Min", "Max" }, c.Params.Output.ConvertAll(p => p.Name));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Host.OutValues<int>(c, 1));
            Assert.Equal(new[] { 2 }, Host.OutValues<int>(c, 2));
            Assert.Equal(new[] { 0 }, Host.OutValues<int>(c, 3));
            Assert.Equal(new[] { 5 }, Host.OutValues<int>(c, 4));
        }

        [Fact]
        public void ListStatisticsTakesNoSixthOutputAndNoneBeforeRange()
        {
            var c = Host.Solve("List_Statistics", "a;b");
            var v = (IGH_VariableParameterComponent)c;
            Assert.False(v.CanInsertParameter(GH_ParameterSide.Output, 0));
            Assert.False(v.CanInsertParameter(GH_ParameterSide.Input, 1));
            for (int i = 0; i < 4; i++) Example.Program.AddParameter(c, "output");
            Assert.Throws<ArgumentException>(() => Example.Program.AddParameter(c, "output"));
        }
    }
}
