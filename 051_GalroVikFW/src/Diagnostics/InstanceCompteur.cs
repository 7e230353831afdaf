using System;
using System.Collections.Concurrent;
using System.Linq;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// Counts, per type name, the instances built and released (one set of counters per kind T), for the diagnostics
    /// that the console shows.
    /// </summary>
    public abstract class InstanceCompteur<T>
    {
        private static readonly ConcurrentDictionary<string, int> construits = new ConcurrentDictionary<string, int>();
        private static readonly ConcurrentDictionary<string, int> liberes = new ConcurrentDictionary<string, int>();

        public static void Compter(string nomType, bool isConstruction) =>
            (isConstruction ? construits : liberes).AddOrUpdate(nomType, 1, (cle, nombre) => nombre + 1);

        public static string ExportConstruction() => Exporter(construits.ToDictionary(p => p.Key, p => p.Value));

        public static string ExportDestruction() => Exporter(liberes.ToDictionary(p => p.Key, p => p.Value));

        public static string ExportInstanceEnCours() =>
            Exporter(construits.ToDictionary(p => p.Key, p => p.Value - liberes.GetValueOrDefault(p.Key)));

        public static void ReInitialiser()
        {
            construits.Clear();
            liberes.Clear();
        }

        private static string Exporter(System.Collections.Generic.Dictionary<string, int> compteurs) =>
            string.Join(Environment.NewLine, compteurs.Where(p => p.Value != 0).OrderByDescending(p => p.Value).Select(p => $"{p.Key} : {p.Value}"));
    }

    /// <summary>The objects that EspionGC watches until the garbage collector releases them.</summary>
    public sealed class InstanceCompteurGC : InstanceCompteur<InstanceCompteurGC>
    {
        private InstanceCompteurGC() { }
    }

    /// <summary>The disposable elements that MyDisposable opens and disposes.</summary>
    public sealed class InstanceCompteurDisposable : InstanceCompteur<InstanceCompteurDisposable>
    {
        private InstanceCompteurDisposable() { }
    }
}
