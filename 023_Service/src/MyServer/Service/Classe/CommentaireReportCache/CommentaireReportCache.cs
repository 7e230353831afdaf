/*
 * Keeps comments in memory under fresh GUID keys, and each comment can be read only once.
 * RecupererCommentaire returns the comment and removes its entry; an unknown or already-read key
 * gives null. A timer started by the static constructor runs Nettoyer every minute and drops
 * entries older than fifteen minutes, so a comment left unread for that long is lost.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace MyServer.Service.Classe.CommentaireReportCache
{
    public static class CommentaireReportCache
    {
        private static readonly TimeSpan dureeConservation;
        private static Timer timerNettoyage;
        private static readonly ConcurrentDictionary<string, (string Commentaire, DateTime DateAjout)> commentaires;

        static CommentaireReportCache()
        {
            dureeConservation = TimeSpan.FromMinutes(15d);
            commentaires = new ConcurrentDictionary<string, (string Commentaire, DateTime DateAjout)>();
            DemarrerNettoyage();
        }

        private static void DemarrerNettoyage()
        {
            if (timerNettoyage == null)
            {
                timerNettoyage = new Timer(Nettoyer, null, TimeSpan.FromMinutes(1d), TimeSpan.FromMinutes(1d));
            }
        }

        private static void Nettoyer(object etat)
        {
            DateTime maintenant = DateTime.Now;
            // The expired keys are copied into a list before anything is removed. Because the test
            // is strictly greater, an entry added at minute 0 survives a pass at minute 15 and
            // goes on the next pass.
            foreach (string id in commentaires.Where(entree => maintenant - entree.Value.DateAjout > dureeConservation).Select(entree => entree.Key).ToList())
            {
                commentaires.TryRemove(id, out _);
            }
        }

        public static string AjouterCommentaire(string commentaire)
        {
            string id = Guid.NewGuid().ToString();
            commentaires.TryAdd(id, (commentaire, DateTime.Now));
            return id;
        }

        public static string RecupererCommentaire(string idCommentaire)
        {
            if (commentaires.TryGetValue(idCommentaire, out (string Commentaire, DateTime DateAjout) entree))
            {
                commentaires.TryRemove(idCommentaire, out _);
                return entree.Commentaire;
            }

            return null;
        }
    }
}
