using System.Collections;

namespace Elmevia
{
    public partial class ConectorElmevia
    {
        /// <summary>
        /// enviarTransaccion: Método para enviar una transacción a la red de Elmevia.
        /// </summary>
        /// <param name="inputParameters">
        /// Hashtable que contiene la información de entrada de la transacción.
        /// </param>
        /// <param name="outputParameters">
        /// Hashtable donde se regresará la información de salida de la transacción.
        /// </param>
        public static void sendTransaction(Hashtable inputParameters, Hashtable outputParameters)
        {
            // Hands both tables straight to enviarTransaccion; the output table must be created by
            // the caller, who reads results back from it.
            enviarTransaccion(inputParameters, outputParameters);
        }
    }
}
