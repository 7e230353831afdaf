/*
 * Contract that wraps a function together with a connection identifier and hands back a new
 * function of the matching result type, leaving the caller to choose when to invoke it. Overloads
 * cover plain, warning-carrying, list-with-warnings, generic and asynchronous results.
 */
using System;
using System.Threading.Tasks;
using MyException.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Extension;
using System.Collections.Generic;

namespace GalroVik.FW.Interface
{
    public interface IImpersonator
    {
        Func<IRetourAvecErreur> Impersonner(Func<IRetourAvecErreur> fonction, IIdentifiantConnexion identifiant);
        Func<RetourAvecErreur> Impersonner(Func<RetourAvecErreur> fonction, IIdentifiantConnexion identifiant);
        Func<RetourAvecErreurEtWarning> Impersonner(Func<RetourAvecErreurEtWarning> fonction, IIdentifiantConnexion identifiant);
        Func<IRetourAvecErreur<T>> Impersonner<T>(Func<IRetourAvecErreur<T>> fonction, IIdentifiantConnexion identifiant);
        Func<RetourAvecListErreurEtWarnings<T>> Impersonner<T>(Func<RetourAvecListErreurEtWarnings<T>> fonction, IIdentifiantConnexion identifiant);
        Func<Task<IRetourAvecErreur>>Impersonner(Func<Task<IRetourAvecErreur>> fonction, IIdentifiantConnexion identifiant);
        /// <summary>
        /// Unlike the others, the wrapped function returns a bare sequence, which the wrapper must
        /// lift into an error-carrying result.
        /// </summary>
        Func<IRetourAvecErreur<IEnumerable<T>>> Impersonner<T>(Func<IEnumerable<T>> fonction, IIdentifiantConnexion identifiant);
    }
}
