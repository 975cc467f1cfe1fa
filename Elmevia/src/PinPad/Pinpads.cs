/*
 * Defines a pin pad contract where every operation exists twice, under a Spanish and an English
 * name, and an abstract base that ties each pair together. PinPadGenerica leaves the Spanish
 * methods for subclasses and makes each English method forward to its Spanish twin, so a device
 * class implements one set and callers may use either. PinPadVerifone and the three device classes
 * pass a language code up to the base constructor. Each device fills in initialization by handing
 * its own model name and the caller's config to a two-argument inicializarDispositivo.
 */
using System.Collections;

namespace Elmevia.PinPad
{
    public interface PinPad
    {
    	void inicializarDispositivo(Hashtable config);
    	void liberarDispositivo();
    	void desplegarTexto(string texto);
    	void iniciarTransaccion();
    	void procesarTransaccion(Hashtable parametrosEntrada, Hashtable parametrosSalida);
    	void leerTarjeta(Hashtable parametrosSalida);
    	void leerTarjeta(Hashtable parametrosEntrada, Hashtable parametrosSalida);
    	void notificarResultado(Hashtable parametrosEntrada);
    	void terminarTransaccion();

        /// <summary>
        /// These English members mirror the Spanish ones above one for one, so a change to either
        /// list needs the matching change in the other and in the base class.
        /// </summary>
        void prepareDevice(Hashtable config);
        void releaseDevice();
        void displayText(string texto);
    	void startTransaction();
    	void processTransaction(Hashtable inputParameters, Hashtable outputParameters);
    	void readCard(Hashtable inputParameters, Hashtable outputParameters);
    	void readCard(Hashtable outputParameters);
    	void notifyResult(Hashtable inputParameters);
    	void endTransaction();

    }

    public abstract partial class PinPadGenerica : PinPad
    {
    	public abstract void inicializarDispositivo(Hashtable config);
    	public abstract void desplegarTexto(string texto);
    	public abstract void iniciarTransaccion();
    	public abstract void procesarTransaccion(Hashtable parametrosEntrada, Hashtable parametrosSalida);
    	public abstract void leerTarjeta(Hashtable parametrosSalida);
    	public abstract void leerTarjeta(Hashtable parametrosEntrada, Hashtable parametrosSalida);
    	public abstract void notificarResultado(Hashtable parametrosEntrada);
    	public abstract void terminarTransaccion();

        /// <summary>
        /// Because each English method only forwards, overriding a Spanish method changes both
        /// entry points, while overriding an English one changes only the English path.
        /// </summary>
        public virtual void prepareDevice(Hashtable config)
        {
            inicializarDispositivo(config);
        }

        /// <summary>
        /// liberarDispositivo is not declared abstract here: the other part of this partial class,
        /// in PinPadGenerica.cs, implements it.
        /// </summary>
        public virtual void releaseDevice()
        {
            liberarDispositivo();
        }

        public virtual void displayText(string texto)
        {
            desplegarTexto(texto);
        }

        public virtual void startTransaction()
        {
            iniciarTransaccion();
        }

        public virtual void processTransaction(Hashtable inputParameters, Hashtable outputParameters)
        {
            procesarTransaccion(inputParameters, outputParameters);
        }

        public virtual void readCard(Hashtable inputParameters, Hashtable outputParameters)
        {
            leerTarjeta(inputParameters, outputParameters);
        }

        /// <summary>
        /// The one-argument readCard reaches the one-argument leerTarjeta, not the two-argument
        /// one.
        /// </summary>
        public virtual void readCard(Hashtable outputParameters)
        {
            leerTarjeta(outputParameters);
        }

        public virtual void notifyResult(Hashtable inputParameters)
        {
            notificarResultado(inputParameters);
        }

        public virtual void endTransaction()
        {
            terminarTransaccion();
        }
    }

    public abstract partial class PinPadVerifone : PinPadGenerica
    {
        /// <summary>
        /// Protected, so only subclasses construct it; idioma goes unchanged to the base
        /// constructor.
        /// </summary>
        protected PinPadVerifone(string idioma) : base(idioma)
        {
        }
    }

    public class Nurit293 : PinPadVerifone
    {
        public Nurit293(string idioma) : base(idioma)
        {
        }

        /// <summary>
        /// Without an argument the language defaults to "EN".
        /// </summary>
        public Nurit293() : base("EN")
        {
        }

        public override void inicializarDispositivo(Hashtable config) 
    	{
            // The model name "NURIT293" selects the device; config is passed on untouched.
            inicializarDispositivo("NURIT293", config);
        }
    }

    public class SC5000 : PinPadVerifone
    {
        public SC5000(string idioma) : base(idioma)
        {
        }

        public SC5000() : base("EN")
        {
        }

        public override void inicializarDispositivo(Hashtable config) 
    	{
            // Same pattern as Nurit293, with model name "SC5000".
            inicializarDispositivo("SC5000", config);

        }
    }
    
    public class Vx810 : PinPadVerifone
    {
        public Vx810(string idioma) : base(idioma)
        {
        }

        public Vx810() : base("EN")
        {
        }

        public override void inicializarDispositivo(Hashtable config) 
    	{
            // Same pattern again, with model name "VX810".
            inicializarDispositivo("VX810", config);

        }
    }
}
