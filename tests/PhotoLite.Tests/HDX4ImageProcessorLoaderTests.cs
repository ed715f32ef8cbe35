/*
 * Checks that, with no engine registered, the loader fails with a MissingComponentException that
 * names the engine and carries RequiredComponentMissing.
 */
using HDX4ImageProcessor;
using Ralbevel.Exceptions;
using Xunit;

namespace PhotoLite.Tests
{
    public class HDX4ImageProcessorLoaderTests
    {
        [Fact]
        public void ReportsTheMissingEngineWhenNoComponentIsRegistered()
        {
            HDX4ImageProcessorLoader loader = new HDX4ImageProcessorLoader(false);

            // The constructor runs outside Assert.Throws, so the exception is expected only from
            // GetHDX4ImageProcessorObject.
            MissingComponentException ex = Assert.Throws<MissingComponentException>(() => loader.GetHDX4ImageProcessorObject());

            Assert.Equal("HDX4ImageProcessor", ex.ComponentName);
            Assert.Equal(ActionType.RequiredComponentMissing, ex.Action);
            Assert.Contains("HDX4ImageProcessor", ex.Message);
        }
    }
}
