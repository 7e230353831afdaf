/*
 * Keeps one streaming object per session key in a process-wide thread-safe map, so a stream
 * registered for a session can later be found by the same key.
 */
using GalroVik.FW.Classe;
using MyKernel.BI.Service.Streaming.Interface;
using System;
using System.Collections.Concurrent;

namespace MyServer.RPC.ServiceStreaming
{
    public static class ControleurStreaming
    {
        static readonly ConcurrentDictionary<CleSession, IStreamingSimple> _streams = new ConcurrentDictionary<CleSession, IStreamingSimple>();

        internal static Tuple<CleSession, IStreamingSimple> RegisterStream(CleSession cleSession, IStreamingSimple streamEnCours)
        {
            // Indexer assignment replaces any stream already stored for this key instead of
            // failing on a duplicate.
            _streams[cleSession] = streamEnCours;
            return new Tuple<CleSession, IStreamingSimple>(cleSession, streamEnCours);
        }
        internal static IStreamingSimple FindStream(CleSession cleSession)
        {
            // When no stream is registered for the key, TryGetValue leaves the out value null, and
            // that null is returned.
            _streams.TryGetValue(cleSession, out IStreamingSimple serviceStreamingEc);
            return serviceStreamingEc;
        }
    }
}
