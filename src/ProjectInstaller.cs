/*
 * Installer class, found by installation tools through RunInstaller(true), that passes
 * ServiceInstallerBase the string "LibraryServicePortNo" and two nulls.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.VersionIndependent.Utilities.ServiceApplication;

namespace VALNEVIK.Huxley.Library.WindowsService
{
    [RunInstaller(true)]
    public class ProjectInstaller : ServiceInstallerBase
    {
        public ProjectInstaller()
            :base("LibraryServicePortNo", null, null)
        {
            
        }
    }
}
