using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;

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

        /// <summary>
        /// Posts every entry of inputParameters as a form field to the address under "Url", and puts
        /// each field of the form-encoded answer into outputParameters.
        /// </summary>
        public static void enviarTransaccion(Hashtable inputParameters, Hashtable outputParameters)
        {
            string url = (string)inputParameters["Url"];
            if (string.IsNullOrEmpty(url))
                throw new ElmeviaException("Falta el parámetro Url");
            List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();
            foreach (DictionaryEntry entry in inputParameters)
            {
                campos.Add(new KeyValuePair<string, string>((string)entry.Key, Convert.ToString(entry.Value, CultureInfo.InvariantCulture)));
            }
            string respuesta;
            try
            {
                using (HttpClient cliente = new HttpClient())
                {
                    HttpResponseMessage mensaje = cliente.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(campos) });
                    mensaje.EnsureSuccessStatusCode();
                    respuesta = new StreamReader(mensaje.Content.ReadAsStream()).ReadToEnd();
                }
            }
            catch (Exception e)
            {
                throw new ElmeviaException("Sin respuesta de la red Elmevia en " + url + ": " + e.Message);
            }
            if (respuesta.Length == 0)
                throw new ElmeviaException("La red Elmevia no envió respuesta");
            foreach (string campo in respuesta.Split('&'))
            {
                string[] par = campo.Split('=', 2);
                outputParameters[WebUtility.UrlDecode(par[0])] = par.Length > 1 ? WebUtility.UrlDecode(par[1]) : "";
            }
        }
    }
}
