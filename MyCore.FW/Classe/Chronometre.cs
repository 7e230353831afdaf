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
                _stopwatch.Start();
        }

        /// <summary>Durée mesurée (pauses exclues).</summary>
        public TimeSpan Duree => _stopwatch.Elapsed;

        public bool IsEnCours => _stopwatch.IsRunning;

        /// <summary>Remet à zéro et démarre.</summary>
        public void Start() => _stopwatch.Restart();

        public void Stop() => _stopwatch.Stop();

        public void Pause() => _stopwatch.Stop();

        public void UnPause() => _stopwatch.Start();

        public override string ToString() => Duree.ToString();
    }
}
