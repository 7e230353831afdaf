using System.Diagnostics;

namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Mesure de durée qu'on peut mettre en pause.
    /// </summary>
    public partial class Chronometre
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public Chronometre() : this(false) { }

        /// <param name="isDemarrer">Démarre la mesure tout de suite.</param>
        public Chronometre(bool isDemarrer)
        {
            if (isDemarrer)
                Start();
        }

        /// <summary>Durée mesurée (pauses exclues).</summary>
        public TimeSpan Duree => _stopwatch.Elapsed;

        public bool IsEnCours => _stopwatch.IsRunning;

        /// <summary>Remet à zéro et démarre.</summary>
        public void Start()
        {
            _stopwatch.Restart();
            Debut = DateTime.Now;
            Fin = null;
        }

        public void Stop()
        {
            _stopwatch.Stop();
            Fin = DateTime.Now;
        }

        /// <summary>Heure du dernier départ, et de l'arrêt qui l'a suivi.</summary>
        public DateTime? Debut { get; private set; }

        public DateTime? Fin { get; private set; }

        public void Pause() => _stopwatch.Stop();

        public void UnPause() => _stopwatch.Start();

        public override string ToString() => Duree.ToString();
    }
}
