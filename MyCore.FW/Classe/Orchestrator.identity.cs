namespace MyCore.FW.Classe
{
    /// <summary>
    ///     Lance des tâches repérées par une clé, au plus <c>nombreMaxTaches</c> à la fois
    ///     (écrit d'après IdentityProviderAzureBase, 029).
    /// </summary>
    public partial class Orchestrator<TKey, TResult>
    {
        private readonly List<(TKey Cle, Func<Task<TResult>> Tache)> _taches;
        private readonly SemaphoreSlim _semaphore;
        private Task<Dictionary<TKey, TResult>> _execution;

        public Orchestrator(IEnumerable<(TKey, Func<Task<TResult>>)> taches, int nombreMaxTaches)
        {
            _taches = taches.ToList();
            _semaphore = new SemaphoreSlim(Math.Max(1, nombreMaxTaches));
        }

        public Orchestrator(IEnumerable<(TKey, Func<TResult>)> taches, int nombreMaxTaches)
            : this(taches.Select(t => (t.Item1, (Func<Task<TResult>>)(() => Task.Run(t.Item2)))), nombreMaxTaches) { }

        /// <summary>Démarre les tâches (un second appel ne relance rien)</summary>
        public void Lancer() => _execution ??= Executer();

        /// <summary>Attend la fin de toutes les tâches et rend leur résultat par clé</summary>
        public Task<Dictionary<TKey, TResult>> Fini()
        {
            Lancer();
            return _execution;
        }

        private async Task<Dictionary<TKey, TResult>> Executer()
        {
            var resultats = await Task.WhenAll(_taches.Select(async t =>
            {
                await _semaphore.WaitAsync();
                try { return (t.Cle, Resultat: await t.Tache()); }
                finally { _semaphore.Release(); }
            }));
            return resultats.ToDictionary(r => r.Cle, r => r.Resultat);
        }
    }
}
