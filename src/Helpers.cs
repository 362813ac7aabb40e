namespace PelleVia
{
    /// <summary>
    /// Holds the service version string reported to callers; it is fixed at "1.0".
    /// </summary>
    public class Helpers
    {
        private static string _version = "1.0";

        public static string GetVersion()
        {
            return _version;
        }
    }
}
