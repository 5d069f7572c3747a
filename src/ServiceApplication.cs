/*
 * Entry logic for a Windows service executable. With no argument it hands one instance of each
 * service type to the service control manager. With install or uninstall it runs each service's
 * installer, passing the remaining arguments as parameters. The dictionary maps each service type
 * to its installer type, and both must have parameterless constructors. Any other command prints
 * usage and returns 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.ServiceProcess;
using VALNEVIK.Huxley.VersionIndependent.Utilities.CommandLineApplication;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.ServiceApplication
{
    public class ServiceApplication
    {
        private readonly Dictionary<Type, Type> _serviceTypes;
        private readonly ILogger _logger;

        public ServiceApplication(Dictionary<Type, Type> serviceTypes, ILogger logger)
        {
            _serviceTypes = serviceTypes;
            _logger = logger;
        }

        public int Run(string[] args)
        {
            var command = CommandLine.ReadCommand(args);
            if (command == "run")
            {
                // ServiceBase.Run blocks until the services stop, so 0 is returned only
                // afterwards.
                ServiceBase.Run(_serviceTypes.Keys.Select(type => (ServiceBase)Activator.CreateInstance(type)).ToArray());
                return 0;
            }
            if (command != "install" && command != "uninstall")
            {
                var usage = "Usage: /install [/Setting=Value] | /uninstall";
                Console.WriteLine(usage);
                _logger.Information(usage);
                return 1;
            }
            foreach (var pair in _serviceTypes)
            {
                var installer = (ServiceInstallerBase)Activator.CreateInstance(pair.Value);
                // A service instance is made only to read its ServiceName and is then disposed.
                using (var service = (ServiceBase)Activator.CreateInstance(pair.Key))
                {
                    installer.ServiceName = service.ServiceName;
                }
                // Prefixes are stripped so /LibraryServicePortNo=9123 becomes the parameter
                // LibraryServicePortNo with value 9123.
                installer.Context = new InstallContext(null, args.Select(arg => arg.TrimStart('/', '-')).ToArray());
                installer.Context.Parameters["assemblypath"] = pair.Key.Assembly.Location;
                if (command == "install")
                {
                    installer.Install(new Hashtable());
                }
                else
                {
                    installer.Uninstall(null);
                }
                _logger.Information(string.Format("{0}: {1} done", installer.ServiceName, command));
            }
            return 0;
        }
    }
}
