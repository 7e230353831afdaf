using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// Time spent per method while the diagnostics mode is on: Lancer and Arreter bracket one
    /// call of the method on one object, NouvelAppel counts calls, Export lists the totals.
    /// </summary>
    public static class ChronometreManager
    {
        private static readonly ConcurrentDictionary<(object, string), Stopwatch> _enCours = new ConcurrentDictionary<(object, string), Stopwatch>();
        private static readonly ConcurrentDictionary<string, TimeSpan> _durees = new ConcurrentDictionary<string, TimeSpan>();
        private static readonly ConcurrentDictionary<string, int> _appels = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Counts one call of the method (for methods too short to time).
        /// </summary>
        public static void NouvelAppel(object source, string methode)
        {
            if (Diagnostics.IsActif)
            {
                _appels.AddOrUpdate(source.GetType().Name + "." + methode, 1, (cle, nombre) => nombre + 1);
            }
        }

        public static void Lancer(object source, string methode)
        {
            if (Diagnostics.IsActif)
            {
                _enCours[(source, methode)] = Stopwatch.StartNew();
            }
        }

        public static void Arreter(object source, string methode)
        {
            if (_enCours.TryRemove((source, methode), out Stopwatch chrono))
            {
                _durees.AddOrUpdate(source.GetType().Name + "." + methode, chrono.Elapsed, (cle, duree) => duree + chrono.Elapsed);
            }
        }

        /// <summary>
        /// The call counts alone (NouvelAppel).
        /// </summary>
        public static string ExportAppelMethode()
        {
            return string.Join(Environment.NewLine, _appels.OrderByDescending(p => p.Value).Select(p => $"{p.Key} : {p.Value} appels"));
        }

        public static void ReInitialiser()
        {
            _enCours.Clear();
            _durees.Clear();
            _appels.Clear();
        }

        public static string Export()
        {
            return string.Join(Environment.NewLine, _durees.OrderByDescending(p => p.Value).Select(p => $"{p.Key} : {p.Value}")
                                                    .Concat(_appels.OrderByDescending(p => p.Value).Select(p => $"{p.Key} : {p.Value} appels")));
        }
    }
}
