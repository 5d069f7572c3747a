/*
 * Listens for TCP on every local interface at the port from the LibraryServicePortNo app setting
 * until stopped. The port is read and range-checked on each call, so the sanity check can fail
 * before anything is bound.
 */
using System.Configuration;
using System.Net;
using System.Net.Sockets;

namespace VALNEVIK.Huxley.Library.Services
{
    public class LibraryServiceApplication
    {
        private const string PortSettingName = "LibraryServicePortNo";
        private TcpListener _listener;

        public void SanityCheckStartup()
        {
            GetPort();
        }

        public void StartApplication()
        {
            _listener = new TcpListener(IPAddress.Any, GetPort());
            _listener.Start();
        }

        public void StopApplication()
        {
            if (_listener != null)
            {
                _listener.Stop();
                _listener = null;
            }
        }

        private static int GetPort()
        {
            int port;
            var setting = ConfigurationManager.AppSettings[PortSettingName];
            // A missing setting is null and fails TryParse, and "0", "65536" and "abc" all throw
            // as well.
            if (!int.TryParse(setting, out port) || port < 1 || port > IPEndPoint.MaxPort)
            {
                throw new HuxleyLibraryServicesException(string.Format("{0} must be a port number from 1 to 65535, not '{1}'", PortSettingName, setting));
            }
            return port;
        }
    }
}
