using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DorbeNix.Tests
{
    /// <summary>Tests that start the app share its process-wide state (Application.Current, the main thread), so they run one at a time.</summary>
    [CollectionDefinition("App", DisableParallelization = true)]
    public class AppCollection { }

    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public void TheDeviceStartsTheAppOnTheSignInPage()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            var screen = new Phone.Screen();

            screen.Start();

            var page = screen.Render();
            Assert.StartsWith("== AuthenticationPage", page);
            Assert.Equal(2, page.Split('\n').Count(line => line.Contains("entry: ")));
            Assert.Contains("[Valider]", page);
        }
    }
}
