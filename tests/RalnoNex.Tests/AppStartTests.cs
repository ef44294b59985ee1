using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalnoNex.Tests
{
    /// <summary>
    /// The start as the README's command makes it: splash, language choice, then the licence gate.
    /// </summary>
    public class AppStartTests
    {
        /// <summary>A file of the checkout, found from the test's output folder.</summary>
        internal static string RepoFile(string relative)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "RalnoNex.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, relative);
        }

        [Fact]
        public void StartShowsLanguageChoiceThenTheLicenceGate()
        {
            using var host = new HostSession(RepoFile("stubs/Host/instrument.txt"));
            var start = host.Start();
            Assert.Contains("== SetupLanguage", start);
            Assert.Contains("btnSelectEnglishUS", start);

            var gate = host.Execute("click btnSelectEnglishUS");
            Assert.Contains("== AuthenticateSharp", gate);
            Assert.Contains("btnGoToTrialRegistration", gate);
            Assert.Contains("btnGoToActivation", gate);

            Assert.Contains("host: no id 'noSuchView'", host.Execute("click noSuchView"));
            host.Execute("back");
            Assert.Null(host.CurrentActivity);
        }
    }
}
