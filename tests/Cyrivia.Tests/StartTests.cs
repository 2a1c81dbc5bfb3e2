using Xunit;

namespace Cyrivia.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewUserStartsOnPairing()
        {
            var app = new AppSession();
            Assert.StartsWith("== PairingPage", app.Screen);
        }
    }
}
