/*
 * Runs the library service under the Windows service control manager. OnStart creates a
 * LibraryServiceApplication, runs its startup sanity check, and calls StartApplication only if
 * that check passes. OnStop calls StopApplication on the instance created by OnStart. A failed
 * check goes to both the Windows event log and the debug log. Other exceptions during start or
 * stop are logged and rethrown, those from OnStart wrapped in a new Exception.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using VALNEVIK.Huxley.Library.Services;
using VALNEVIK.Huxley.Library.Utilities;
using ILogger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger;
using LogManager = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.LogManager;

namespace VALNEVIK.Huxley.Library.WindowsService
{
    public class HuxleyLibraryWindowsService : ServiceBase
    {
        /// <summary>
        /// Source name under which SanityCheck writes its failure to the Application event log.
        /// </summary>
        private const string EventSource = "HuxleyLibraryWindowsService";
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Assigned in OnStart before the sanity check, so it is set whether or not
        /// StartApplication was called.
        /// </summary>
        private LibraryServiceApplication _application;
        private IContainer components;

        public HuxleyLibraryWindowsService()
        {
            Logger.Debug("Entering - HuxleyLibraryWindowsService()");
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Caught Exception while Initializing the Component", ex);
                throw;
            }
            finally
            {
                Logger.Debug("Leaving  - HuxleyLibraryWindowsService()");
            }
        }

        protected override void OnStart(string[] args)
        {
            Logger.Debug("Entering - OnStart()");
            try
            {
                _application = new LibraryServiceApplication();

                // On a failed check OnStart returns normally, so the service control manager
                // treats the service as started even though StartApplication was not called.
                if (!SanityCheck(_application))
                {
                    Logger.Information("LibraryService - Failed SanityCheck(). exiting...");
                    return;
                }

                _application.StartApplication();
                Logger.Information("Services started");
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Caught Exception while attempting to host the Library Service", ex);
                // Throwing out of OnStart makes the service start fail; the original exception is
                // kept as the InnerException.
                throw new Exception("Library Hosting failed - please see the Inner Exception for further details", ex);
            }
            finally
            {
                Logger.Debug("Leaving - OnStart()");
            }
        }

        protected override void OnStop()
        {
            Logger.Debug("Entering - OnStop()");
            try
            {
                _application.StopApplication();
                Logger.Information("Stopped");
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Caught Exception while attempting to stop the Library Service", ex);
                throw;
            }
            finally
            {
                Logger.Debug("Leaving - OnStop()");
            }
        }

        /// <summary>
        /// Turns only a HuxleyLibraryServicesException from SanityCheckStartup into false; any
        /// other exception propagates to OnStart, which logs and wraps it.
        /// </summary>
        private static bool SanityCheck(LibraryServiceApplication application)
        {
            Logger.Debug("Entering - SanityCheck()");
            try
            {
                application.SanityCheckStartup();
                return true;
            }
            catch (HuxleyLibraryServicesException e)
            {
                // The {0} placeholder formats the exception with its ToString, so the event entry
                // carries its type, message and stack trace.
                EventLogger.LogError(EventSource, string.Format("Startup Error: Failed Hosting sanity check: {0}", e), "Application");
                Logger.ErrorException("Leaving HuxleyLibraryWindowsService.SanityCheck(): Failed Hosting sanity check", e);
                return false;
            }
            finally
            {
                Logger.Debug("Leaving - SanityCheck()");
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the container created in InitializeComponent is disposed here; base.Dispose
            // runs in both the disposing and finalizing cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name by which the service is identified to the service control manager.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Huxley.Library.WindowsService";
        }
    }
}
