using MyException.FW.Interface;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace GalroVik.FW.Helper.Retry
{
    // The retriers that RetryHelper builds. In each: amr/afn run the function again while its
    // result is not a success and return the last result; ams/afo run it again while it throws
    // and rethrow the last exception once the attempts (or the time) are used up.

    /// <summary>
    /// Delay before the second attempt (ms), doubled before each later one, and the number of
    /// attempts; zero or negative values give 500 ms and 5 attempts.
    /// </summary>
    internal readonly struct ExponentialRetryOptions
    {
        public ExponentialRetryOptions(int delai, int nbEssaiMax)
        {
            Delai = delai <= 0 ? 500 : delai;
            NbEssaiMax = nbEssaiMax <= 0 ? 5 : nbEssaiMax;
        }

        public int Delai { get; }

        public int NbEssaiMax { get; }

        public int GetDelai(int essai) => Delai * (1 << Math.Min(essai - 1, 16));
    }

    internal sealed class ExponentialRetrier<T> where T : IRetourAvecErreur
    {
        private readonly Func<T> _fonction;
        private readonly ExponentialRetryOptions _options;

        public ExponentialRetrier(Func<T> fonction) : this(fonction, new ExponentialRetryOptions(0, 0)) { }

        public ExponentialRetrier(Func<T> fonction, ExponentialRetryOptions options)
        {
            _fonction = fonction;
            _options = options;
        }

        public T amr()
        {
            T retour = _fonction();
            for (int essai = 1; !retour.IsOperationReussie && essai < _options.NbEssaiMax; essai++)
            {
                Thread.Sleep(_options.GetDelai(essai));
                retour = _fonction();
            }

            return retour;
        }

        public T ams()
        {
            for (int essai = 1; ; essai++)
            {
                try
                {
                    return _fonction();
                }
                catch (Exception) when (essai < _options.NbEssaiMax)
                {
                    Thread.Sleep(_options.GetDelai(essai));
                }
            }
        }
    }

    internal sealed class RetryTaskRunner<T> where T : IRetourAvecErreur
    {
        private readonly Func<Task<T>> _fonction;
        private readonly ExponentialRetryOptions _options;

        public RetryTaskRunner(Func<Task<T>> fonction) : this(fonction, new ExponentialRetryOptions(0, 0)) { }

        public RetryTaskRunner(Func<Task<T>> fonction, ExponentialRetryOptions options)
        {
            _fonction = fonction;
            _options = options;
        }

        public async Task<T> afn()
        {
            T retour = await _fonction();
            for (int essai = 1; !retour.IsOperationReussie && essai < _options.NbEssaiMax; essai++)
            {
                await Task.Delay(_options.GetDelai(essai));
                retour = await _fonction();
            }

            return retour;
        }

        public async Task<T> afo()
        {
            for (int essai = 1; ; essai++)
            {
                try
                {
                    return await _fonction();
                }
                catch (Exception) when (essai < _options.NbEssaiMax)
                {
                    await Task.Delay(_options.GetDelai(essai));
                }
            }
        }
    }

    internal sealed class TimedRetryPolicy<T> where T : IRetourAvecErreur
    {
        private readonly Func<T> _fonction;
        private readonly FixedIntervalRetryOptions _options;

        public TimedRetryPolicy(Func<T> fonction) : this(fonction, new FixedIntervalRetryOptions()) { }

        public TimedRetryPolicy(Func<T> fonction, FixedIntervalRetryOptions options)
        {
            _fonction = fonction;
            _options = options;
        }

        public T amr()
        {
            Stopwatch chrono = Stopwatch.StartNew();
            T retour = _fonction();
            while (!retour.IsOperationReussie && chrono.ElapsedMilliseconds + _options.Interval <= _options.Timeout)
            {
                Thread.Sleep(_options.Interval);
                retour = _fonction();
            }

            return retour;
        }

        public T ams()
        {
            Stopwatch chrono = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return _fonction();
                }
                catch (Exception) when (chrono.ElapsedMilliseconds + _options.Interval <= _options.Timeout)
                {
                    Thread.Sleep(_options.Interval);
                }
            }
        }
    }

    internal sealed class FixedIntervalTaskRunner<T> where T : IRetourAvecErreur
    {
        private readonly Func<Task<T>> _fonction;
        private readonly FixedIntervalRetryOptions _options;

        public FixedIntervalTaskRunner(Func<Task<T>> fonction, FixedIntervalRetryOptions options)
        {
            _fonction = fonction;
            _options = options;
        }

        public async Task<T> afn()
        {
            Stopwatch chrono = Stopwatch.StartNew();
            T retour = await _fonction();
            while (!retour.IsOperationReussie && chrono.ElapsedMilliseconds + _options.Interval <= _options.Timeout)
            {
                await Task.Delay(_options.Interval);
                retour = await _fonction();
            }

            return retour;
        }

        public async Task<T> afo()
        {
            Stopwatch chrono = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    return await _fonction();
                }
                catch (Exception) when (chrono.ElapsedMilliseconds + _options.Interval <= _options.Timeout)
                {
                    await Task.Delay(_options.Interval);
                }
            }
        }
    }
}
