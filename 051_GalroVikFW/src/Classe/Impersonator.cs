/*
 * Wraps functions so that they run under another identity, through an IImpersonator that
 * Initialiser stores in a static field shared by every overload. Each overload returns the
 * function unchanged when the identifiant is null or has a null or empty Login. Otherwise it hands
 * the function to the stored impersonator. Initialiser must therefore run before any call with a
 * non-empty login, or that call hits a null field.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalroVik.FW.Classe
{
    public static class Impersonator
    {
        /// <summary>
        /// Shared by every thread and caller; each call to Initialiser replaces it.
        /// </summary>
        private static IImpersonator impersonator;

        public static void Initialiser(IImpersonator constructeur)
        {
            impersonator = constructeur;
        }

        public static Func<IRetourAvecErreur> Impersonner(this Func<IRetourAvecErreur> fonction, IIdentifiantConnexion identifiant)
        {
            // The null-conditional makes a null identifiant and an empty login take the same path:
            // no impersonation.
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }

        public static Func<RetourAvecErreur> Impersonner(this Func<RetourAvecErreur> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }

        public static Func<RetourAvecErreurEtWarning> Impersonner(this Func<RetourAvecErreurEtWarning> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }
        public static Func<IRetourAvecErreur<T>> Impersonner<T>(this Func<IRetourAvecErreur<T>> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }

        public static Func<Task<IRetourAvecErreur>> Impersonner(this Func<Task<IRetourAvecErreur>> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }

        public static Func<RetourAvecListErreurEtWarnings<T>> Impersonner<T>(this Func<RetourAvecListErreurEtWarnings<T>> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                return fonction;
            }
            return impersonator.Impersonner(fonction, identifiant);
        }

        /// <summary>
        /// Unlike the other overloads, this one changes the return type, so both branches yield an
        /// IRetourAvecErreur wrapping the sequence.
        /// </summary>
        public static Func<IRetourAvecErreur<IEnumerable<T>>> Impersonner<T>(this Func<IEnumerable<T>> fonction, IIdentifiantConnexion identifiant)
        {
            if (string.IsNullOrEmpty(identifiant?.Login))
            {
                // The source function runs only when the returned delegate is invoked, not here.
                return () => fonction.Invoke().ToRetourAvecErreur();
            }
            return impersonator.Impersonner(fonction, identifiant);
        }
    }
}
