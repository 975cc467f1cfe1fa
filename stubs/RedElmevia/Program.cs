// Stand-in for the Elmevia payment network, a server that can't be had here: an HttpListener on the
// address its argument gives (stubs/run.sh: 127.0.0.1 and a port). Each POST is approved, with a
// fresh six-digit authorization code, when the card number in track2 passes the Luhn check and Monto
// is a positive amount; else it is declined with a Mensaje that says why.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

HttpListener servidor = new HttpListener();
servidor.Prefixes.Add(args[0]);
servidor.Start();
while (true)
{
    HttpListenerContext contexto = servidor.GetContext();
    Dictionary<string, string> campos = new Dictionary<string, string>();
    foreach (string campo in new StreamReader(contexto.Request.InputStream).ReadToEnd().Split('&'))
    {
        string[] par = campo.Split('=', 2);
        campos[WebUtility.UrlDecode(par[0])] = par.Length > 1 ? WebUtility.UrlDecode(par[1]) : "";
    }
    string tarjeta = campos.GetValueOrDefault("track2", "").Split('=')[0].TrimStart(';');
    string respuesta;
    if (!Luhn(tarjeta))
        respuesta = "CodigoElmevia=0&Mensaje=" + WebUtility.UrlEncode("Número de tarjeta inválido");
    else if (!decimal.TryParse(campos.GetValueOrDefault("Monto"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal monto) || monto <= 0)
        respuesta = "CodigoElmevia=0&Mensaje=" + WebUtility.UrlEncode("Monto inválido");
    else
        respuesta = "CodigoElmevia=1&CodigoAutorizacion=" + Random.Shared.Next(1000000).ToString("D6");
    contexto.Response.ContentType = "application/x-www-form-urlencoded";
    contexto.Response.OutputStream.Write(Encoding.UTF8.GetBytes(respuesta));
    contexto.Response.Close();
}

// Card numbers have 12 to 19 digits; from the right, every second digit is doubled.
static bool Luhn(string numero)
{
    if (numero.Length < 12 || numero.Length > 19)
        return false;
    int suma = 0;
    for (int i = 0; i < numero.Length; i++)
    {
        int digito = numero[numero.Length - 1 - i] - '0';
        if (digito < 0 || digito > 9)
            return false;
        if (i % 2 == 1)
            digito = digito * 2 > 9 ? digito * 2 - 9 : digito * 2;
        suma += digito;
    }
    return suma % 10 == 0;
}
