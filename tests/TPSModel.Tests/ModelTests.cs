using System.IO;
using Xunit;

namespace TPSModel.Tests
{
    public class ModelTests
    {
        [Fact]
        public void SplitterKeepsQuotedSemicolons()
        {
            var parts = Model.TPSSplitter("1;\"a;b\";c");
            Assert.Equal(3, parts.Length);
        }
    }
}
