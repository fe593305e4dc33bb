/*
 * Starts the Lead Retrieval app through its MainActivity with no saved log-in and, in one case,
 * with an API address where nothing listens. Each test points the app's preferences at its own new
 * folder through an environment variable and removes that folder afterwards.
 */
using System;
using System.IO;
using AndroidStandIn;
using Dalladex.Fentevik.LeadRetrieval.Android;
using Dalladex.Fentevik.LeadRetrieval.PCL.LocalizedResources;
using Xunit;

namespace Fentevik.Tests.Launch
{
    /// <summary>The Lead Retrieval app started through its MainActivity, as the README's start command does.</summary>
    public class LeadRetrievalStartTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance gives every test an empty preferences folder.
        /// </summary>
        private readonly string _preferences = Path.Combine(Path.GetTempPath(), "fentevik-tests", Guid.NewGuid().ToString("N"));

        public LeadRetrievalStartTests()
        {
            // A fresh install: no saved log-in.
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", _preferences);
        }

        /// <summary>
        /// Environment variables are process-wide, so both are cleared here to keep them from
        /// reaching later tests.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FENTEVIK_PREFERENCES_DIR", null);
            Environment.SetEnvironmentVariable("FENTEVIK_LEAD_API_URL", null);
            if (Directory.Exists(_preferences)) Directory.Delete(_preferences, true);
        }

        [Fact]
        public void StartsOnTheLogInPage()
        {
            using var screen = Launcher.Start(typeof(MainActivity).Assembly);

            screen.WaitFor(strings.EnterYourEmail);
            Assert.Contains($"{strings.Email}: []", screen.Text);
            Assert.Contains($"[ {strings.Next} ]", screen.Text);
        }

        [Fact]
        public void LogInWithNoServerShowsTheAppsConnectionError()
        {
            // Nothing listens on the discard port, so the connection is refused.
            Environment.SetEnvironmentVariable("FENTEVIK_LEAD_API_URL", "http://127.0.0.1:9/leadretrieval/v1/");
            // The app is started after the address is set, so the log-in's Next step has to use
            // that address and fail.
            using var screen = Launcher.Start(typeof(MainActivity).Assembly);
            screen.WaitFor(strings.EnterYourEmail);

            screen.Send($"type {strings.Email} exhibitor@example.com");
            screen.Send($"tap {strings.Next}");

            screen.WaitFor($"--- alert: {strings.ConnectionErrorTitle} ---");
            Assert.Contains(strings.ConnectionErrorMessage, screen.Text);
        }
    }
}
