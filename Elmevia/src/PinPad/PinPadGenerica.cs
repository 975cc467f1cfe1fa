using System;
using System.Collections;
using System.Globalization;
using System.IO.Ports;
using System.Text;

namespace Elmevia.PinPad
{
    public abstract partial class PinPadGenerica
    {
        protected string idioma;
        private SerialPort puerto;

        protected PinPadGenerica(string idioma)
        {
            this.idioma = idioma;
        }

        /// <summary>
        /// Opens the serial port that config names under Port, BaudRate, Parity, StopBits and DataBits,
        /// then tells the device its model and language.
        /// </summary>
        protected void inicializarDispositivo(string modelo, Hashtable config)
        {
            SerialPort nuevo = new SerialPort(parametro(config, "Port"));
            try
            {
                nuevo.BaudRate = int.Parse(parametro(config, "BaudRate"));
                // The position in "NOEMS" is the value of None, Odd, Even, Mark and Space.
                nuevo.Parity = (Parity)"NOEMS".IndexOf(parametro(config, "Parity")[0]);
                nuevo.StopBits = (StopBits)int.Parse(parametro(config, "StopBits"));
                nuevo.DataBits = int.Parse(parametro(config, "DataBits"));
                nuevo.ReadTimeout = 5000;
                nuevo.Encoding = Encoding.UTF8;
                nuevo.Open();
            }
            catch (Exception e) when (!(e is ElmeviaException))
            {
                throw new ElmeviaException("No se pudo abrir el puerto " + nuevo.PortName + ": " + e.Message);
            }
            puerto = nuevo;
            enviarComando("INICIALIZAR", modelo, idioma);
        }

        public void liberarDispositivo()
        {
            abierto().Close();
            puerto = null;
        }

        /// <summary>
        /// Sends one command line, its fields separated by '|', and returns the fields that follow
        /// "OK" in the answer. An "ERROR" answer, a port not open or no answer in time raise
        /// ElmeviaException.
        /// </summary>
        protected string[] enviarComando(params string[] campos)
        {
            string linea;
            try
            {
                SerialPort abiertoAhora = abierto();
                abiertoAhora.WriteLine(string.Join("|", campos));
                linea = abiertoAhora.ReadLine();
            }
            catch (Exception e) when (!(e is ElmeviaException))
            {
                throw new ElmeviaException("El pinpad no respondió a " + campos[0] + ": " + e.Message);
            }
            string[] respuesta = linea.Split('|');
            if (respuesta[0] == "OK")
                return respuesta[1..];
            throw new ElmeviaException(respuesta[0] == "ERROR" && respuesta.Length > 1 ? respuesta[1] : "Respuesta inesperada del pinpad: " + linea);
        }

        private SerialPort abierto()
        {
            if (puerto == null || !puerto.IsOpen)
                throw new ElmeviaException("El pinpad no está abierto");
            return puerto;
        }

        private static string parametro(Hashtable config, string nombre)
        {
            object valor = config == null ? null : config[nombre];
            if (valor == null)
                throw new ElmeviaException("Falta el parámetro " + nombre);
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }
    }
}
