/*
 * Keeps named ITicket handlers in a KeyValueMap and runs every operation under one lock, so
 * registration, lookup, removal and bulk clearing from different threads never overlap.
 * ClearHandlers goes through every stored entry and calls Cancel on each ticket before it empties
 * the map.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
    // DisposableRegistry: thread-safe registry of cancellable handlers keyed by name.
    internal class DisposableRegistry : IHandlerRegistry
    {
        private KeyValueMap<string, ITicket> handlers;
        private ILogger logger;

        /// <summary>
        /// FindHandler also locks this object, so its ContainsKey check and the read that follows
        /// see the same map.
        /// </summary>
        private readonly object syncRoot = new object();

        public DisposableRegistry(ILogger log)
        {
            handlers = new KeyValueMap<string, ITicket>();
            logger = log;
        }

        public void RegisterHandler(string name, ITicket handler)
        {
            lock (syncRoot)
            {
                handlers.x(name, handler);
            }
        }

        public ITicket FindHandler(string name)
        {
            lock (syncRoot)
            {
                if (handlers.ContainsKey(name))
                {
                    return handlers.J(name);
                }
                // An unknown name returns null rather than throwing.
                return null;
            }
        }

        public void UnregisterHandler(string name)
        {
            lock (syncRoot)
            {
                handlers.k(name);
            }
        }

        public void ClearHandlers()
        {
            lock (syncRoot)
            {
                DictionaryEnumerator enumerator = handlers.R();
                while (enumerator.XtN())
                {
                    ITicket ticket = handlers.J((string)enumerator.XtX());
                    // A failing Cancel is caught so that the remaining tickets are still
                    // cancelled. The exception is reported through the logger if one was supplied,
                    // and otherwise it is dropped.
                    try
                    {
                        ticket.Cancel();
                    }
                    catch (Exception obj)
                    {
                        if (logger != null)
                        {
                            logger.Log(4, LogEntry2.Blank, ExceptionMessages.J(obj));
                        }
                    }
                }
                // This runs after the loop, so no entries are removed while they are still being
                // enumerated.
                handlers.Clear();
            }
        }
    }
}
