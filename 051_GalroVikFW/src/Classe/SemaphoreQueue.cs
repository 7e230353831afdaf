using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;


namespace GalroVik.FW.Classe
{
    public sealed class SemaphoreQueue
    {
        private readonly SemaphoreSlim _semaphore;
        private readonly ConcurrentQueue<TaskCompletionSource<bool>> _queue = new ConcurrentQueue<TaskCompletionSource<bool>>();

        // Comme une "ConcurrentQueue" comporte un nombre indéterminé d'éléments
        // on ne peut pas utiliser ((SemaphoreSlim)_semaphore).CurrentCount
        // pour récupérer le nombre actuel d'objets accédés par le sémaphore
        //
        // Cela est d'autant plus vrai que si on réserve en même temps dans le même thread
        // on pourrait avoir le temps entre les deux insertions une valeur de CurrentCount <= 0 alors
        // que les valeurs ont forcément été insérées.
        //
        // C'est pour cela que l'objet ne dispose pas de l'accesseur CurrentCount

        public SemaphoreQueue(int initialCount)
        {
            _semaphore = new SemaphoreSlim(initialCount);
        }

        public SemaphoreQueue(int initialCount, int maxCount)
        {
            _semaphore = new SemaphoreSlim(initialCount, maxCount);
        }

        public void Wait()
        {
            WaitAsync().Wait();
        }

        public Task WaitAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            _queue.Enqueue(tcs);
            _semaphore.WaitAsync().ContinueWith(SetResultFromQueue);
            return tcs.Task;
        }

        public void Release()
        {
            _semaphore.Release();
        }

        private void SetResultFromQueue(Task t)
        {
            if (_queue.TryDequeue(out TaskCompletionSource<bool> result))
                result.SetResult(true);
        }
    }
}
