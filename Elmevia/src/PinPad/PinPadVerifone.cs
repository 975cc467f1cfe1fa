using System;
using System.Collections;
using System.Globalization;

namespace Elmevia.PinPad
{
    public abstract partial class PinPadVerifone
    {
        public override void desplegarTexto(string texto)
        {
            enviarComando("TEXTO", texto);
        }

        public override void iniciarTransaccion()
        {
            enviarComando("INICIAR");
        }

        /// <summary>
        /// Reads the card with the amount, sends the input table with the card's tracks to the
        /// Elmevia network, leaves its answer in parametrosSalida and notifies the pinpad of it.
        /// </summary>
        public override void procesarTransaccion(Hashtable parametrosEntrada, Hashtable parametrosSalida)
        {
            Hashtable envio = (Hashtable)parametrosEntrada.Clone();
            leerTarjeta(parametrosEntrada, envio);
            ConectorElmevia.sendTransaction(envio, parametrosSalida);
            notificarResultado(parametrosSalida);
        }

        public override void leerTarjeta(Hashtable parametrosSalida)
        {
            guardarTracks(enviarComando("LEER"), parametrosSalida);
        }

        /// <summary>
        /// Sends the "Monto" of parametrosEntrada with the read.
        /// </summary>
        public override void leerTarjeta(Hashtable parametrosEntrada, Hashtable parametrosSalida)
        {
            guardarTracks(enviarComando("LEER", Convert.ToString(parametrosEntrada["Monto"], CultureInfo.InvariantCulture)), parametrosSalida);
        }

        public override void notificarResultado(Hashtable parametrosEntrada)
        {
            enviarComando("RESULTADO", (string)parametrosEntrada["CodigoElmevia"], (string)parametrosEntrada["CodigoAutorizacion"]);
        }

        public override void terminarTransaccion()
        {
            enviarComando("TERMINAR");
        }

        /// <summary>
        /// track1 is left out when the card has no track 1.
        /// </summary>
        private static void guardarTracks(string[] tracks, Hashtable parametrosSalida)
        {
            if (tracks[0] != "")
                parametrosSalida["track1"] = tracks[0];
            parametrosSalida["track2"] = tracks[1];
        }
    }
}
