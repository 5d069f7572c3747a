/*
 * xUnit tests that drive the library service through its Windows service class, entry point,
 * logger and installer. Each port test runs in a fresh AppDomain whose config file holds only the
 * port setting, so ConfigurationManager sees exactly the value under test.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using VALNEVIK.Huxley.Library.Services;
using VALNEVIK.Huxley.Library.WindowsService;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using Xunit;

namespace VALNEVIK.Huxley.Library.Tests
{
    public class LibraryServiceTests
    {
        /// <summary>
        /// Exposes the protected OnStart and OnStop so the tests can start and stop the service
        /// without the service control manager.
        /// </summary>
        private class TestService : HuxleyLibraryWindowsService
        {
            public void Start()
            {
                OnStart(null);
            }

            public new void Stop()
            {
                OnStop();
            }
        }

        private static void WithPort(string value, CrossAppDomainDelegate action)
        {
            var configuration = Path.GetTempFileName();
            // A null value writes an empty configuration, so the port setting is missing.
            File.WriteAllText(configuration, value == null ? "<configuration/>" : string.Format("<configuration><appSettings><add key=\"LibraryServicePortNo\" value=\"{0}\"/></appSettings></configuration>", value));
            var domain = AppDomain.CreateDomain("test", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configuration });
            domain.DoCallBack(action);
            AppDomain.Unload(domain);
        }

        /// <summary>
        /// Calls the service assembly's entry point by reflection and expects an int exit code.
        /// </summary>
        private static int RunMain(params string[] args)
        {
            return (int)typeof(HuxleyLibraryWindowsService).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        }

        [Fact]
        public void ServiceListensOnItsPortUntilStoppedAndASecondOneCannotStart()
        {
            WithPort("47613", () =>
            {
                var service = new TestService();
                service.Start();
                new TcpClient("127.0.0.1", 47613).Close();
                // The test expects a second service on the same port to fail while the first still
                // listens.
                Assert.Throws<Exception>(() => new TestService().Start());
                service.Stop();
                // After stop, connecting is expected to be refused.
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 47613));
            });
        }

        [Fact]
        public void SanityCheckRejectsAMissingOrOutOfRangePort()
        {
            foreach (var value in new[] { null, "0", "65536" })
            {
                // Missing, zero and one above the port maximum each must be rejected.
                WithPort(value, () => Assert.Throws<HuxleyLibraryServicesException>(() => new LibraryServiceApplication().SanityCheckStartup()));
            }
        }

        [Fact]
        public void FailedSanityCheckWritesAnErrorToTheApplicationEventLog()
        {
            // Points Mono's event log at a new folder, so Single sees only the entry this test
            // causes.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + NewFolder());
            WithPort("abc", () =>
            {
                // With the port abc, start is expected to fail its sanity check and log an error
                // rather than throw.
                var service = new TestService();
                service.Start();
                service.Stop();
            });
            var entry = new EventLog("Application").Entries.Cast<EventLogEntry>().Single();
            Assert.Equal("HuxleyLibraryWindowsService", entry.Source);
            Assert.Equal(EventLogEntryType.Error, entry.EntryType);
            Assert.StartsWith("Startup Error: Failed Hosting sanity check", entry.Message);
        }

        [Fact]
        public void LoggerTakenBeforeInitialisationWritesToTheFileInTheFolder()
        {
            // The logger is made before NLog is configured, and the test expects it to pick up the
            // later file configuration.
            var logger = LogManager.GetCurrentClassLogger();
            var folder = NewFolder();
            LogManager.InitialiseForFileBasedLogging(folder);
            logger.Information("logged message");
            // The logger name is the test class, taken from the calling frame.
            Assert.Contains(GetType().FullName + "|logged message", File.ReadAllText(Directory.GetFiles(folder).Single()));
        }

        [Fact]
        public void InstallSavesAGivenPortAndKeepsItWhenNoneIsGiven()
        {
            Assert.Equal(0, RunMain("/install", "/LibraryServicePortNo=9123"));
            // The second install gives no port, and the saved 9123 is expected to survive.
            Assert.Equal(0, RunMain("/install"));
            var exe = typeof(HuxleyLibraryWindowsService).Assembly.Location;
            Assert.Equal("9123", ConfigurationManager.OpenExeConfiguration(exe).AppSettings.Settings["LibraryServicePortNo"].Value);
        }

        [Fact]
        public void UnknownArgumentPrintsUsageAndFails()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Assert.NotEqual(0, RunMain("/bogus"));
            Assert.StartsWith("Usage:", output.ToString());
        }
    }
}
