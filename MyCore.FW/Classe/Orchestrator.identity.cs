namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Lance des tâches repérées par une clé, au plus <c>nombreMaxTaches</c> à la fois, dans l'ordre où elles sont
    ///     données (écrit d'après IdentityProviderAzureBase, 029, et le chargement des modèles de ProjetDataDC, 042) :
    ///     une tâche peut être ajoutée, retirée tant qu'elle n'a pas démarré, ou passée devant les autres.
    /// </summary>
    public partial class Orchestrator<TKey, TResult>
    {
        private readonly object _verrou = new();
        private readonly int _nombreMaxTaches;
        private readonly List<TKey> _cles = new();
        private readonly Dictionary<TKey, Func<Task<TResult>>> _taches = new();
        private readonly List<TKey> _aTraiter = new();
        private readonly Dictionary<TKey, Task<TResult>> _lancees = new();
        private readonly List<TKey> _terminees = new();
        private readonly List<Task> _travailleurs = new();
        private int _travailleursActifs;
        private bool _isLance;

        /// <summary>Levé à chaque tâche qui démarre</summary>
        public event EventHandler<OrchestratorEventArgs<TKey, TResult>> LancerTache;

        public Orchestrator(IEnumerable<(TKey, Func<Task<TResult>>)> taches, int nombreMaxTaches)
        {
            _nombreMaxTaches = Math.Max(1, nombreMaxTaches);
            foreach (var (cle, tache) in taches)
            {
                _cles.Add(cle);
                _taches[cle] = tache;
                _aTraiter.Add(cle);
            }
        }

        public Orchestrator(IEnumerable<(TKey, Func<TResult>)> taches, int nombreMaxTaches)
            : this(taches.Select(t => (t.Item1, Differer(t.Item2))), nombreMaxTaches) { }

        private static Func<Task<TResult>> Differer(Func<TResult> tache) => () => Task.Run(tache);

        /// <summary>Démarre les tâches (un second appel ne relance rien)</summary>
        public void Lancer()
        {
            lock (_verrou)
            {
                if (_isLance) return;
                _isLance = true;
                while (_travailleursActifs < _nombreMaxTaches && _travailleursActifs < _aTraiter.Count)
                    AjouterTravailleur();
            }
        }

        /// <summary>Ajoute une tâche en fin de file ; elle part aussitôt si les tâches sont lancées et qu'une place est libre</summary>
        public void Ajouter(TKey cle, Func<TResult> tache)
        {
            lock (_verrou)
            {
                if (!_taches.ContainsKey(cle)) _cles.Add(cle);
                _taches[cle] = Differer(tache);
                _aTraiter.Remove(cle);
                _aTraiter.Add(cle);
                if (_isLance && _travailleursActifs < _nombreMaxTaches)
                    AjouterTravailleur();
            }
        }

        /// <summary>Retire une tâche qui n'a pas encore démarré</summary>
        public void Supprimer(TKey cle)
        {
            lock (_verrou)
            {
                if (_aTraiter.Remove(cle))
                {
                    _taches.Remove(cle);
                    _cles.Remove(cle);
                }
            }
        }

        /// <summary>Démarre la tâche tout de suite si elle attend encore, et rend son résultat</summary>
        public Task<TResult> Prioriser(TKey cle) => Demarrer(cle);

        /// <summary>Les clés des tâches finies</summary>
        public List<TKey> GetTachesTermined()
        {
            lock (_verrou) return _terminees.ToList();
        }

        /// <summary>Les clés des tâches qui n'ont pas encore démarré</summary>
        public List<TKey> GetTachesATraiter()
        {
            lock (_verrou) return _aTraiter.ToList();
        }

        /// <summary>Attend la fin de toutes les tâches, celles ajoutées en route comprises, et rend leurs résultats dans l'ordre des clés</summary>
        public async Task<TResult[]> Fini()
        {
            Lancer();
            while (true)
            {
                Task[] attente;
                lock (_verrou) attente = _travailleurs.Concat(_lancees.Values).ToArray();
                await Task.WhenAll(attente);
                lock (_verrou)
                {
                    if (_aTraiter.Count == 0 && _lancees.Values.All(t => t.IsCompleted))
                        return _cles.Where(_lancees.ContainsKey).Select(c => _lancees[c].Result).ToArray();
                }
            }
        }

        private void AjouterTravailleur()
        {
            _travailleursActifs++;
            _travailleurs.Add(Task.Run(Travailler));
        }

        private async Task Travailler()
        {
            while (Suivante(out TKey cle))
                await Demarrer(cle);
        }

        private bool Suivante(out TKey cle)
        {
            lock (_verrou)
            {
                if (_aTraiter.Count == 0)
                {
                    _travailleursActifs--;
                    cle = default;
                    return false;
                }
                cle = _aTraiter[0];
                return true;
            }
        }

        private Task<TResult> Demarrer(TKey cle)
        {
            Task<TResult> tache;
            lock (_verrou)
            {
                if (_lancees.TryGetValue(cle, out tache)) return tache;
                _aTraiter.Remove(cle);
                var aFaire = _taches[cle];
                tache = Task.Run(() => Executer(cle, aFaire));
                _lancees[cle] = tache;
            }
            LancerTache?.Invoke(this, new OrchestratorEventArgs<TKey, TResult>(cle));
            return tache;
        }

        private async Task<TResult> Executer(TKey cle, Func<Task<TResult>> tache)
        {
            try
            {
                return await tache();
            }
            finally
            {
                lock (_verrou) _terminees.Add(cle);
            }
        }
    }

    /// <summary>La tâche d'un <see cref="Orchestrator{TKey, TResult}"/> qui démarre</summary>
    public sealed class OrchestratorEventArgs<TKey, TResult> : EventArgs
    {
        public OrchestratorEventArgs(TKey cle) => Cle = cle;

        public TKey Cle { get; }
    }
}
