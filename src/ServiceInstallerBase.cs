/*
 * Installer that registers one automatically starting service running as LocalSystem, and on
 * install can first write a port into the service's config file. ServiceApplication sets
 * ServiceName and Context, including the assemblypath parameter, before calling Install or
 * Uninstall.
 */
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
using System.ServiceProcess;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.ServiceApplication
{
    public class ServiceInstallerBase : Installer
    {
        private readonly string _portSettingName;
        private readonly ServiceInstaller _serviceInstaller;

        public ServiceInstallerBase(string portSettingName, string displayName, string description)
        {
            _portSettingName = portSettingName;
            _serviceInstaller = new ServiceInstaller { StartType = ServiceStartMode.Automatic };
            // A null display name or description leaves the ServiceInstaller default.
            if (displayName != null)
            {
                _serviceInstaller.DisplayName = displayName;
            }
            if (description != null)
            {
                _serviceInstaller.Description = description;
            }
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(_serviceInstaller);
        }

        public string ServiceName
        {
            get { return _serviceInstaller.ServiceName; }
            set { _serviceInstaller.ServiceName = value; }
        }

        public override void Install(IDictionary stateSaver)
        {
            var port = Context.Parameters[_portSettingName];
            // Without the parameter the config file is untouched, so a previously saved port
            // stays.
            if (port != null)
            {
                var configuration = ConfigurationManager.OpenExeConfiguration(Context.Parameters["assemblypath"]);
                // Remove then Add leaves one entry holding the new value, and the file is saved
                // before the service is registered.
                configuration.AppSettings.Settings.Remove(_portSettingName);
                configuration.AppSettings.Settings.Add(_portSettingName, port);
                configuration.Save();
            }
            base.Install(stateSaver);
        }
    }
}
