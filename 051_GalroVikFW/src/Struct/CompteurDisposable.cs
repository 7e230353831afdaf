/*
 * Keeps a process-wide count of wrapped disposables and wraps one in a struct that increments the
 * count on creation and decrements it on Dispose, reporting each change to the diagnostic counter
 * and the console.
 */
using System;

namespace GalroVik.FW.Struct
{
    public static class CompteurDisposable
    {
        /// <summary>
        /// Shared by every MyDisposable&lt;T&gt;, whatever T is; read and written only under
        /// verrouAccesCompteur.
        /// </summary>
        private static int iNbStreamOuvert = 0;
        private static readonly object verrouAccesCompteur = new object();
        // Pour affichage d'info dans la pile
        public static int NbStreamOuvert
        {
            get
            {
                lock (verrouAccesCompteur)
                {
                    return iNbStreamOuvert;
                }
            }
            set
            {
                lock (verrouAccesCompteur)
                {
                    iNbStreamOuvert = value;
                }
            }
        }
    }

    /// <summary>
    /// Each construction should be paired with one Dispose; every Dispose call decrements once, so
    /// disposing the same value twice lowers the count twice.
    /// </summary>
    public readonly struct MyDisposable<T> : IDisposable where T : IDisposable
    {
        private readonly T element;
        // --------------------------------------------------------------------
        public MyDisposable(T element)
        {
            this.element = element;
            CompteurDisposable.NbStreamOuvert++;
            // Passes the name of T, with true here and false in Dispose.
            Diagnostics.InstanceCompteurDisposable.Compter(typeof(T).Name, true);
            Diagnostics.ConsoleHelper.WriteLine(string.Format("Stream : {0} Ouvert > Restant :{1}", Element, CompteurDisposable.NbStreamOuvert));
        }

        public T Element => element;

        public void Dispose()
        {
            Element?.Dispose();
            CompteurDisposable.NbStreamOuvert--;
            Diagnostics.InstanceCompteurDisposable.Compter(typeof(T).Name, false);
            Diagnostics.ConsoleHelper.WriteLine(string.Format("Stream : {0} Fermé > Restant :{1}", Element, CompteurDisposable.NbStreamOuvert));
        }
    }
}
