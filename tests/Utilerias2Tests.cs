/*
 * Drives Utilerias2 and a Vx810 over the serial port named by PINPAD_PUERTO, checking return
 * values, the getLastError and getLastExito texts, and the command lines the pinpad writes to the
 * log file named by PINPAD_BITACORA. Tests that open the pinpad go through Abrir or ConPinPad,
 * which releases it in a finally block. Cards are staged by writing the file named by
 * PINPAD_TARJETA, which the pinpad reads on each LEER. Parallel runs are disabled because every
 * test shares that port, card file and log, and some asserts depend on adjacent log lines.
 */
using System;
using System.Collections;
using System.IO;
using Elmevia.PinPad;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroMex.Tests
{
    /// <summary>
    /// Runs under stubs/run.sh, which starts the stand-in pinpad and network and exports where they
    /// are. Each test puts the card it needs in PINPAD_TARJETA and puts the first one back after.
    /// </summary>
    public class Utilerias2Tests : IDisposable
    {
        static readonly string Tarjeta = Environment.GetEnvironmentVariable("PINPAD_TARJETA");
        /// <summary>
        /// Written as "track1|track2", so the pinpad's "OK|" answer splits into the two fields
        /// guardarTracks stores. The card number 4111111111111111 passes Luhn: eight undoubled 1s
        /// give 8, seven doubled 1s give 14, the doubled 4 gives 8, and the total of 30 ends in 0.
        /// </summary>
        const string ConTrack1 = "%B4111111111111111^PRUEBA/TARJETA^2812101?|;4111111111111111=2812101?";
        /// <summary>
        /// xUnit builds a new instance per test, so this snapshot is taken before each test and
        /// written back by Dispose.
        /// </summary>
        readonly string tarjetaAntes = File.ReadAllText(Tarjeta);

        public void Dispose()
        {
            File.WriteAllText(Tarjeta, tarjetaAntes);
        }

        static string Bitacora()
        {
            // The pinpad logs one line per command as it arrives, so a "\n" inside an expected
            // string requires those commands to be consecutive.
            return File.ReadAllText(Environment.GetEnvironmentVariable("PINPAD_BITACORA"));
        }

        static Utilerias2 Abrir()
        {
            Utilerias2 utilerias = new Utilerias2();
            Assert.True(utilerias.inicializarPinPad(), utilerias.getLastError());
            return utilerias;
        }

        static void ConPinPad(Action<Utilerias2> prueba)
        {
            Utilerias2 utilerias = Abrir();
            try
            {
                prueba(utilerias);
            }
            finally
            {
                // Runs even when the test's assertion throws, so the port is not left open for the
                // next test.
                utilerias.finalizarPinPad();
            }
        }

        static bool Cobrar(Utilerias2 utilerias, string tarjeta, string url)
        {
            File.WriteAllText(Tarjeta, tarjeta);
            utilerias.iniciarParametrosTransaccion();
            utilerias.agregarParametroTransaccion("Monto", "150.00");
            // With a null url no Url parameter is added; CargoSinRed relies on this to make the
            // charge fail.
            if (url != null)
                utilerias.agregarParametroTransaccion("Url", url);
            return utilerias.procesarTransacction();
        }

        [Fact]
        public void GetVersionDaLaVersionDeLaBiblioteca()
        {
            Utilerias2 utilerias = new Utilerias2();
            Assert.True(utilerias.getVersion());
            Assert.Equal("1.0.0", utilerias.getLastExito());
        }

        [Fact]
        public void PruebasLlenaAmbasTablas()
        {
            Hashtable entrada = new Hashtable(), salida = new Hashtable();
            new Utilerias2().pruebas(entrada, salida);
            Assert.Equal("entrada", entrada["Valor"]);
            Assert.Equal("entrada", salida["Valor"]);
        }

        [Fact]
        public void AbreYLiberaElPinPad()
        {
            Utilerias2 utilerias = Abrir();
            Assert.True(utilerias.finalizarPinPad(), utilerias.getLastError());
            Assert.Contains("INICIALIZAR|NURIT293|ES", Bitacora());
        }

        [Fact]
        public void FallasAlAbrirYLiberar()
        {
            string puerto = Environment.GetEnvironmentVariable("PINPAD_PUERTO");
            Environment.SetEnvironmentVariable("PINPAD_PUERTO", "/dev/no-existe");
            Utilerias2 sinPuerto = new Utilerias2();
            bool abrio = sinPuerto.inicializarPinPad();
            // Restored before any assertion so a failed assert cannot leave the bad port set for
            // later tests.
            Environment.SetEnvironmentVariable("PINPAD_PUERTO", puerto);
            Assert.False(abrio);
            Assert.StartsWith("Falla al iniciar el pinpad: ", sinPuerto.getLastError());
            Assert.Contains("/dev/no-existe", sinPuerto.getLastError());

            // Releasing an instance that never opened reports failure rather than succeeding
            // silently.
            Assert.False(sinPuerto.finalizarPinPad());
            Assert.StartsWith("Incapaz de liberar el dispositivo: ", sinPuerto.getLastError());
        }

        [Fact]
        public void DespliegaTextoEnElPinPad()
        {
            ConPinPad(utilerias => Assert.True(utilerias.despliegaTexto("Bienvenido"), utilerias.getLastError()));
            Assert.Contains("TEXTO|Bienvenido", Bitacora());
        }

        [Fact]
        public void IniciaYTerminaTransaccion()
        {
            ConPinPad(utilerias =>
            {
                Assert.True(utilerias.iniciarTransaccion(), utilerias.getLastError());
                Assert.True(utilerias.finalizarTransaccion(), utilerias.getLastError());
            });
            Assert.Contains("INICIAR\nTERMINAR", Bitacora());
        }

        [Fact]
        public void GenerarCargoSegunLosTracksDeLaTarjeta()
        {
            ConPinPad(utilerias =>
            {
                File.WriteAllText(Tarjeta, ConTrack1);
                // Two tracks give 2; an empty track1 is dropped by guardarTracks, giving 1; an
                // empty card file makes the pinpad answer ERROR, giving 0.
                Assert.Equal(2, utilerias.nGenerarCargo());
                File.WriteAllText(Tarjeta, "|;4111111111111111=2812101?");
                Assert.Equal(1, utilerias.nGenerarCargo());
                File.WriteAllText(Tarjeta, "");
                Assert.Equal(0, utilerias.nGenerarCargo());
                Assert.StartsWith("Falla al leer la tarjeta: ", utilerias.getLastError());
            });
        }

        [Fact]
        public void Vx810EnInglesLeeLaTarjetaSinMonto()
        {
            File.WriteAllText(Tarjeta, ConTrack1);
            Hashtable config = new Hashtable();
            config.Add("Port", Environment.GetEnvironmentVariable("PINPAD_PUERTO"));
            // An int works because parametro converts any value with Convert.ToString.
            config.Add("BaudRate", 9600);
            // "E" sits at index 2 of "NOEMS", which casts to Parity.Even; "2" becomes
            // StopBits.Two.
            config.Add("Parity", "E");
            config.Add("StopBits", "2");
            config.Add("DataBits", "7");
            PinPad pinpad = new Vx810();
            pinpad.prepareDevice(config);
            Hashtable salida = new Hashtable();
            try
            {
                pinpad.readCard(salida);
            }
            finally
            {
                pinpad.releaseDevice();
            }
            Assert.Equal(";4111111111111111=2812101?", salida["track2"]);
            // "LEER\n" with no '|' shows that readCard with only an output table sends no amount.
            Assert.Contains("INICIALIZAR|VX810|EN\nLEER\n", Bitacora());
        }

        [Fact]
        public void CargoAprobado()
        {
            ConPinPad(utilerias =>
            {
                Assert.True(Cobrar(utilerias, ConTrack1, Environment.GetEnvironmentVariable("ELMEVIA_URL")), utilerias.getLastError());
                Assert.Matches("^[0-9]{6}$", utilerias.getLastExito());
                Assert.Equal("1", utilerias.getParametroSalidaTransaccion("CodigoElmevia"));
                // The authorization code must reach the pinpad in RESULTADO and be shown right
                // after it.
                Assert.Contains("RESULTADO|1|" + utilerias.getLastExito() + "\nTEXTO|Aprobada: " + utilerias.getLastExito(), Bitacora());
            });
        }

        [Fact]
        public void CargoDeclinado()
        {
            ConPinPad(utilerias =>
            {
                // Changing the last digit to 2 raises the Luhn sum to 31, so the network declines.
                // The call still returns true, and the decline is reported through getLastError.
                Assert.True(Cobrar(utilerias, "|;4111111111111112=2812101?", Environment.GetEnvironmentVariable("ELMEVIA_URL")));
                Assert.Equal("Transacción declinada", utilerias.getLastError());
                Assert.Equal("", utilerias.getLastExito());
            });
            // The decline text must be the final line logged.
            Assert.EndsWith("TEXTO|Declinada\n", Bitacora());
        }

        [Fact]
        public void CargoSinRed()
        {
            ConPinPad(utilerias =>
            {
                // Nothing answers the network at this address, so the failure comes from the
                // connection rather than from a decline.
                Assert.False(Cobrar(utilerias, ConTrack1, "http://127.0.0.1:1/"));
                Assert.StartsWith("Falla al procesar transacción: ", utilerias.getLastError());
                Assert.False(Cobrar(utilerias, ConTrack1, null));
                Assert.StartsWith("Falla al procesar transacción: ", utilerias.getLastError());
            });
        }
    }
}
