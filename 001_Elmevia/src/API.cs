namespace Elmevia
{
    public partial class API
    {
        /// <summary>
        /// Fills the caller's outputParameters table through obtenerVersion; nothing is returned.
        /// </summary>
        public static void getVersion(global::System.Collections.Hashtable outputParameters)
        {
            obtenerVersion(outputParameters);
        }
    }
}
