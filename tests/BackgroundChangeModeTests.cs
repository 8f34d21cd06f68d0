using Background;
using Xunit;

// The engine is one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class BackgroundChangeModeTests
    {
        [Theory]
        [InlineData("replace", "REPLACE")]
        [InlineData("Enqueue", "ENQUEUE")]
        [InlineData("REMOVE", "REMOVE")]
        [InlineData("fail", "REMOVE")]
        [InlineData("FAILED", "REMOVE")]
        [InlineData("sideways", null)]
        public void ParsesModeFromText(string text, string expected)
        {
            BackgroundChangeMode mode = text;

            Assert.Equal(expected, mode?.Name);
        }
    }
}
