using System.Collections;

namespace Elmevia
{
    public partial class API
    {
        /// <summary>
        /// Fills the caller's outputParameters table through obtenerVersion; nothing is returned.
        /// </summary>
        public static void getVersion(Hashtable outputParameters)
        {
            obtenerVersion(outputParameters);
        }

        /// <summary>
        /// Puts the library's version, the assembly's, under "Version" in outputParameters.
        /// </summary>
        public static void obtenerVersion(Hashtable outputParameters)
        {
            outputParameters["Version"] = typeof(API).Assembly.GetName().Version.ToString(3);
        }
    }
}
