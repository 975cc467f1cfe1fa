/*
 * Message-only exception the connector throws for a missing Url or failed request.
 */
using System;

namespace Elmevia
{
    public class ElmeviaException : Exception
    {
        public ElmeviaException(string msj) : base(msj)
        {
        }
    }
}
