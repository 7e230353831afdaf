/*
 * Runs a set of work items as long-running tasks, with a cap on concurrency and ordering by
 * dependencies. The constructor creates every task unstarted. Lancer starts each item whose
 * precedents have all finished, in comparer order, until the cap is reached. Each task's
 * continuation, OnTerminer, lowers the running count, marks the item finished and calls Lancer
 * again, so each completion starts the next wave. Lancer must be called once to begin. GetTravaux
 * returns the tasks so callers can wait on them, and _lock guards the counter and the item flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyKernel.Engine.Moteur
{
    public sealed class GestionnaireTache<T> where T : IWorkItem
    {
        private readonly IComparer<T> _comparison;

        private readonly int _nombreSimultaneMax;

        private int _nombreDeTachesEnCours;

        private readonly Dictionary<T, WorkItemState> _work;

        private readonly object _lock = new();

        public GestionnaireTache(IEnumerable<T> travauxAFaire, IComparer<T> comparison, Action<T> lancer, int nombreSimultaneMax)
        {
            _comparison = comparison;
            // A value below 1 means "pick automatically": 8 processors give 6 slots, while 2
            // processors give Math.Max(1, 0) = 1.
            _nombreSimultaneMax = nombreSimultaneMax < 1 ? Math.Max(1, Environment.ProcessorCount - 2) : nombreSimultaneMax;

            _work = [];

            foreach (T item in travauxAFaire)
            {
                // The task is created cold and only starts in StartWork, so building the manager
                // runs nothing.
                Task task = new(() => lancer(item), TaskCreationOptions.LongRunning);
                WorkItemState workItemState = new(task);
                // ContinueWith with default options runs whether the task completes, faults or is
                // canceled, so a failed item still counts as finished and frees its dependents.
                _ = task.ContinueWith(_ => OnTerminer(workItemState));
                // Dictionary.Add throws on a duplicate item, so each work item must appear once.
                _work.Add(item, workItemState);
            }
        }

        public void Lancer()
        {
            lock (_lock)
            {
                // Items already started have AFaire false, so repeated calls to Lancer never start
                // a task twice.
                IEnumerable<KeyValuePair<T, WorkItemState>> source = _work.Where(kvp => kvp.Value.AFaire && AllPrecedentsAreDone(kvp));
                if (_comparison is not null)
                {
                    source = source.OrderBy(kvp => kvp.Key, _comparison);
                }
                // ToList fixes the candidate list before StartWork changes the flags that the
                // Where clause reads.
                foreach (KeyValuePair<T, WorkItemState> kvp in source.ToList())
                {
                    // Once the cap is reached, the remaining ready items wait until a completion
                    // calls Lancer again.
                    if (_nombreSimultaneMax != -1 && _nombreDeTachesEnCours >= _nombreSimultaneMax)
                    {
                        break;
                    }

                    StartWork(kvp.Value);
                }
            }
        }

        public Task[] GetTravaux() => _work.Select(kvp => kvp.Value.GetTask()).ToArray();

        private bool AllPrecedentsAreDone(KeyValuePair<T, WorkItemState> kvp)
        {
            // Precedents that are not of type T are ignored. A precedent of type T that is absent
            // from the work set makes the indexer throw KeyNotFoundException.
            return kvp.Key.Precedents.OfType<T>().All(note => _work[note].EstTermine());
        }

        private void StartWork(WorkItemState itemATraiter)
        {
            // Callers hold _lock, so the count and the flag change together with the start.
            _nombreDeTachesEnCours++;
            itemATraiter.SetAFaire(false);
            itemATraiter.GetTask().Start();
        }

        private void OnTerminer(WorkItemState workItemState)
        {
            lock (_lock)
            {
                _nombreDeTachesEnCours--;
                workItemState.SetTermine(true);
            }
            // Lancer is called after the lock is released and takes it again itself.
            Lancer();
        }

        /// <summary>
        /// AFaire stays true until the item is started, and the termine flag becomes true only in
        /// OnTerminer.
        /// </summary>
        private sealed class WorkItemState
        {
            private readonly Task _task;

            private bool _termine;

            private bool _aFaire;

            public WorkItemState(Task task)
            {
                _task = task;
                SetTermine(false);
                SetAFaire(true);
            }

            public Task GetTask() => _task;
            public bool EstTermine() => _termine;
            public void SetTermine(bool termine) => _termine = termine;
            public bool AFaire => _aFaire;
            public void SetAFaire(bool aFaire) => _aFaire = aFaire;
        }
    }
}
