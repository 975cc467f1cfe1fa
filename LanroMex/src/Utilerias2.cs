/*
 * Wraps a card-reader device behind boolean-returning calls that turn library exceptions into
 * readable Spanish messages stored in the error field. A typical sequence is inicializarPinPad,
 * iniciarTransaccion, iniciarParametrosTransaccion, the agregarParametro calls,
 * procesarTransacction, then finalizarTransaccion and finalizarPinPad. The class does not enforce
 * this order. Results from the device land in SalidaTransaccion, where
 * getParametroSalidaTransaccion and toStringTransaccion read them. getLastExito and getLastError
 * expose the outcome of the most recent call.
 */
using System;
using System.Collections;
using Elmevia;
using Elmevia.PinPad;

namespace LanroMex
{
    public class Utilerias2
    {
        private PinPad pinpad;

        /// <summary>
        /// Only overwritten when a call fails, so getLastError keeps reporting the latest failure
        /// even after later successful calls.
        /// </summary>
        private string error;
        /// <summary>
        /// Cleared at the start of most device calls, then set to an authorization code or version
        /// string on success.
        /// </summary>
        private string exito;
        /// <summary>
        /// Null until iniciarParametrosTransaccion runs, so adding parameters before that throws
        /// NullReferenceException.
        /// </summary>
        Hashtable parametrosTransaccion;
        /// <summary>
        /// Replaced wholesale by procesarTransacction and nGenerarCargo rather than merged, so it
        /// holds only the latest device output.
        /// </summary>
        Hashtable SalidaTransaccion = new Hashtable();

        /// <summary>
        /// Builds serial settings of 19200 baud, no parity, 8 data bits and 1 stop bit. The port
        /// comes from the PINPAD_PUERTO environment variable, falling back to COM9 when it is
        /// unset.
        /// </summary>
        static Hashtable getConfig()
        {
            Hashtable conf = new Hashtable();
            conf.Add("Port", Environment.GetEnvironmentVariable("PINPAD_PUERTO") ?? "COM9");
            conf.Add("BaudRate", "19200");
            conf.Add("Parity", "N");
            conf.Add("StopBits", "1");
            conf.Add("DataBits", "8");
            return conf;
        }

        public Utilerias2()
        {
            pinpad = new Nurit293("ES");
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException if either table already has a "Valor" key, so a
        /// second call with the same tables fails.
        /// </summary>
        public void pruebas(Hashtable entrada, Hashtable salida)
        {
            entrada.Add("Valor", "entrada");
            salida.Add("Valor", "entrada");
        }

        public bool inicializarPinPad()
        {
            exito = "";
            try
            {
                pinpad.prepareDevice(getConfig());
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al iniciar el pinpad: " + e.Message;
                return false;
            }
        }

        public bool finalizarPinPad()
        {
            exito = "";
            try
            {
                pinpad.releaseDevice();
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Incapaz de liberar el dispositivo: " + e.Message;
                return false;
            }
        }

        public bool iniciarTransaccion()
        {
            exito = "";
            try
            {
                pinpad.startTransaction();
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al iniciar transacción: " + e.Message;
                return false;
            }
        }

        public bool finalizarTransaccion()
        {
            exito = "";
            try
            {
                pinpad.endTransaction();
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al terminar transacción: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Discards any parameters added earlier, so each transaction starts from an empty table.
        /// </summary>
        public void iniciarParametrosTransaccion()
        {
            parametrosTransaccion = new Hashtable();
        }

        public string getParametroSalidaTransaccion(string nombre)
        {
            error = "";
            try
            {
                return (string)SalidaTransaccion[nombre];
            }
            catch (ElmeviaException e)
            {
                error = e.Message;
                return "";
            }
        }

        /// <summary>
        /// Renders each entry as "[key,value]" plus a newline, for example "[CodigoElmevia,1]\n".
        /// An empty table yields "", and Hashtable gives no fixed entry order.
        /// </summary>
        public string toStringTransaccion()
        {
            String resSalida = "";
            foreach (DictionaryEntry entry in SalidaTransaccion)
            {
                resSalida += "[" + entry.Key + "," + entry.Value + "]\n";
            }
            return resSalida;
        }

        /// <summary>
        /// Adding a name that is already present throws ArgumentException, and this also applies to
        /// the string overload.
        /// </summary>
        public void agregarParametroTransaccionInt(string nombre, int valor)
        {
            parametrosTransaccion.Add(nombre,valor);
        }

        public void agregarParametroTransaccion(string nombre, string valor)
        {
            parametrosTransaccion.Add(nombre, valor);
        }

        /// <summary>
        /// Returns true for both approval and decline, and false only when the library throws.
        /// Callers tell the two apart by whether getLastExito is non-empty. A "CodigoElmevia" of
        /// "1" counts as approved, and any other value counts as declined.
        /// </summary>
        public bool procesarTransacction()
        {

            Hashtable salida = new Hashtable();
            exito = "";
            try
            {
                pinpad.processTransaction(parametrosTransaccion, salida);
                // Output is stored before the code is inspected, so the fields stay readable even
                // when the transaction is declined.
                SalidaTransaccion = salida;
                string elmevia = (string) salida["CodigoElmevia"];
                if (elmevia.Equals("1")){
                    string codigoAutorizacion = (string)salida["CodigoAutorizacion"];
                    exito = codigoAutorizacion;
                    despliegaTexto("Aprobada: " + codigoAutorizacion);
                    return true;
                }
                else {
                    error = "Transacción declinada";
                    despliegaTexto("Declinada");
                    return true;
                }
            }
            catch (ElmeviaException e)
            {
                error = "Falla al procesar transacción: " + e.Message;
                return false;
            }
        }

        public bool despliegaTexto(string mensaje)
        {
            try
            {
                pinpad.displayText(mensaje);
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al imprimir mensaje: " + e.Message;
                return false;
            }
        }

        public string getLastExito()
        {
            return exito;
        }

        public string getLastError()
        {
            return error;
        }

        /// <summary>
        /// Calls the static API rather than the device instance, so it does not depend on
        /// inicializarPinPad. On success the version text is returned through getLastExito.
        /// </summary>
        public bool getVersion()
        {
            Hashtable salida = new Hashtable();
            try
            {
                API.getVersion(salida);
                exito = (string) salida["Version"];
                return true;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al procesar transacción: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a card with a fixed amount of "1.00". Returns 0 if the read throws, 1 if the
        /// output lacks "track1", and 2 if "track1" is present.
        /// </summary>
        public int nGenerarCargo()
        {

            Hashtable entrada = new Hashtable();
            Hashtable salida = new Hashtable();
            try
            {
                entrada.Add("Monto", "1.00");
                pinpad.readCard(entrada, salida);
                SalidaTransaccion = salida;
                string track1 = (string)salida["track1"];
                if (track1 == null)
                    return 1;
                else
                    return 2;
            }
            catch (ElmeviaException e)
            {
                error = "Falla al leer la tarjeta: " + e.Message;
                return 0;
            }
        }
    }
}
