/*
 * Reduces the arguments to a command word: none gives run, and /Install or -install give install.
 */
namespace VALNEVIK.Huxley.VersionIndependent.Utilities.CommandLineApplication
{
    public static class CommandLine
    {
        public static string ReadCommand(string[] args)
        {
            return args.Length == 0 ? "run" : args[0].TrimStart('/', '-').ToLowerInvariant();
        }
    }
}
