// Lo que hace un punto de venta con LanroMex.Utilerias2: cobra el monto de su primer argumento con el
// pinpad de PINPAD_PUERTO y la red Elmevia de ELMEVIA_URL (stubs/run.sh los da).
using System;
using LanroMex;

Utilerias2 utilerias = new Utilerias2();
bool paso(bool exito)
{
    if (!exito)
        Console.WriteLine(utilerias.getLastError());
    return exito;
}

if (paso(utilerias.getVersion()))
    Console.WriteLine("Versión: " + utilerias.getLastExito());
if (paso(utilerias.inicializarPinPad()))
{
    if (paso(utilerias.iniciarTransaccion()))
    {
        utilerias.iniciarParametrosTransaccion();
        utilerias.agregarParametroTransaccion("Monto", args[0]);
        utilerias.agregarParametroTransaccion("Url", Environment.GetEnvironmentVariable("ELMEVIA_URL"));
        if (paso(utilerias.procesarTransacction()))
        {
            Console.WriteLine(utilerias.getLastExito() != "" ? "Aprobada: " + utilerias.getLastExito() : utilerias.getLastError());
            Console.Write(utilerias.toStringTransaccion());
        }
        paso(utilerias.finalizarTransaccion());
    }
    paso(utilerias.finalizarPinPad());
}
