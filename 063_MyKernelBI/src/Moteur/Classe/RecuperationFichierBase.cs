/*
 * Base for retrieving files from a ConfigurationFichier. Subclasses yield streams, each wrapped in
 * RetourAvecErreurDisposable, and build an async result. GetStream relays InterneGetStream lazily,
 * so no subclass code runs until the result is enumerated.
 */
using GalroVik.FW.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;

namespace MyKernel.BI.Moteur.Classe;

public abstract partial class RecuperationFichierBase : IDisposable
{
    protected ConfigurationFichier _Configuration;

    internal RecuperationFichierBase(ConfigurationFichier configuration)
    {
        _Configuration = configuration;
    }

    protected abstract IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> InterneGetStream(bool isInstanceEnCours);

    internal abstract Task<IRetourAvecErreur> GetResultAsync();

    internal IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> GetStream(bool isInstanceEnCours)
    {
        foreach (var stream in InterneGetStream(isInstanceEnCours))
            yield return stream;
    }

    /// <summary>
    /// Does nothing here; subclasses that hold resources override it.
    /// </summary>
    public virtual void Dispose() { }
}
