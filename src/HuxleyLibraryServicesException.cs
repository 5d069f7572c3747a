/*
 * Exception type the library service raises for invalid startup configuration, such as a bad port.
 */
using System;

namespace VALNEVIK.Huxley.Library.Services
{
    public class HuxleyLibraryServicesException : Exception
    {
        public HuxleyLibraryServicesException(string message)
            : base(message)
        {
        }
    }
}
