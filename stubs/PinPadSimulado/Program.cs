// Stand-in for the pinpad, a serial device that can't be had here. stubs/run.sh starts it through
// socat on a pseudo-terminal, which the driver opens as its serial port. It answers each command
// line of standard input with one line on standard output, writes each command to standard error
// (the pinpad's log), and answers LEER with the card in the file its argument names: one line
// "track1|track2", track1 possibly empty.
using System;
using System.IO;

string linea;
while ((linea = Console.ReadLine()) != null)
{
    Console.Error.WriteLine(linea);
    switch (linea.Split('|')[0])
    {
        case "INICIALIZAR":
        case "TEXTO":
        case "INICIAR":
        case "RESULTADO":
        case "TERMINAR":
            Console.WriteLine("OK");
            break;
        case "LEER":
            string tarjeta = File.Exists(args[0]) ? File.ReadAllText(args[0]).Trim() : "";
            Console.WriteLine(tarjeta == "" ? "ERROR|No se deslizó ninguna tarjeta" : "OK|" + tarjeta);
            break;
        default:
            Console.WriteLine("ERROR|Comando desconocido: " + linea);
            break;
    }
}
