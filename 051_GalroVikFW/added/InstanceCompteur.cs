using System;
using System.Collections.Concurrent;
using System.Linq;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// Counts, per type, the objects built and the objects released, for the diagnostics window and the
    /// server console: constructions, destructions and the instances still alive.
    /// </summary>
    public sealed class InstanceCompteur
    {
        private readonly ConcurrentDictionary<string, int> _constructions = new ConcurrentDictionary<string, int>();
        private readonly ConcurrentDictionary<string, int> _destructions = new ConcurrentDictionary<string, int>();

        public void Construction(string nomType) => _constructions.AddOrUpdate(nomType, 1, (cle, nombre) => nombre + 1);

        public void Destruction(string nomType) => _destructions.AddOrUpdate(nomType, 1, (cle, nombre) => nombre + 1);

        public string ExportConstruction() => Exporter(_constructions.Select(p => (p.Key, p.Value)));

        public string ExportDestruction() => Exporter(_destructions.Select(p => (p.Key, p.Value)));

        public string ExportInstanceEnCours() =>
            Exporter(_constructions.Select(p => (p.Key, p.Value - (_destructions.TryGetValue(p.Key, out int detruits) ? detruits : 0))).Where(p => p.Item2 != 0));

        public void ReInitialiser()
        {
            _constructions.Clear();
            _destructions.Clear();
        }

        private static string Exporter(System.Collections.Generic.IEnumerable<(string Type, int Nombre)> lignes) =>
            string.Join(Environment.NewLine, lignes.OrderByDescending(l => l.Nombre).Select(l => $"{l.Type} : {l.Nombre}"));
    }

    /// <summary>
    /// The objects followed by the garbage collector spy (EspionGC).
    /// </summary>
    public static class InstanceCompteurGC
    {
        internal static readonly InstanceCompteur Compteur = new InstanceCompteur();

        public static string ExportConstruction() => Compteur.ExportConstruction();

        public static string ExportDestruction() => Compteur.ExportDestruction();

        public static string ExportInstanceEnCours() => Compteur.ExportInstanceEnCours();

        public static void ReInitialiser() => Compteur.ReInitialiser();
    }

    /// <summary>
    /// The disposable objects that count themselves when built and when disposed.
    /// </summary>
    public static class InstanceCompteurDisposable
    {
        public static readonly InstanceCompteur Compteur = new InstanceCompteur();

        public static string ExportConstruction() => Compteur.ExportConstruction();

        public static string ExportDestruction() => Compteur.ExportDestruction();

        public static string ExportInstanceEnCours() => Compteur.ExportInstanceEnCours();

        public static void ReInitialiser() => Compteur.ReInitialiser();
    }
}
