using System;
using System.Collections.Generic;

namespace MyKernel.BI.Service.Progression
{
    /// <summary>
    /// The progress of a long task, in percent, handed to the task: each value that the task reports goes to its
    /// observers; Empty has none.
    /// </summary>
    public class ProgressBase : IProgress<int>
    {
        private readonly Action<int>? _rapporter;

        public static ProgressBase Empty { get; } = new ProgressBase(null);

        public ProgressBase(Action<int>? rapporter)
        {
            _rapporter = rapporter;
        }

        public void Report(int valeur) => _rapporter?.Invoke(valeur);
    }

    /// <summary>An observer of a task's progress.</summary>
    public interface IObserverProgression
    {
        void OnProgression(int valeur);
    }

    /// <summary>Writes each progress value on the console.</summary>
    public sealed class ObserverProgressionConsole : IObserverProgression
    {
        public void OnProgression(int valeur) => Console.WriteLine(valeur + " %");
    }

    /// <summary>A progress observed by the observers given: GetProgress hands out the progress that reports to them.</summary>
    public sealed class ProgressionObservable
    {
        private readonly List<IObserverProgression> _observateurs;

        public ProgressionObservable(params IObserverProgression[] observateurs)
        {
            _observateurs = new List<IObserverProgression>(observateurs);
        }

        public ProgressBase GetProgress() => new ProgressBase(valeur => _observateurs.ForEach(o => o.OnProgression(valeur)));
    }
}
