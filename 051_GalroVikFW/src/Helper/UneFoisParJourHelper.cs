/*
 * Wraps an action so it runs at most once per local calendar day. Each wrapper's closure keeps the
 * date of its last run, and later calls on that same day are dropped along with their argument.
 */
using System;

namespace GalroVik.FW.Helper
{
    public static class UneFoisParJourHelper
    {
        public static Action<T> UneFoisParJour<T>(this Action<T> action)
        {
            DateTime? dateDernierApelle = null;
            return t =>
            {
                DateTime aujourdhui = DateTime.Today;
                if (dateDernierApelle.HasValue && aujourdhui <= dateDernierApelle)
                    return;

                dateDernierApelle = aujourdhui;
                action(t);
            };
        }
    }
}
