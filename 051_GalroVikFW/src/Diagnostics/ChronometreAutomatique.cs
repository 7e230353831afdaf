/*
 * Times a block of code that sits in a using statement. The constructor starts a Chronometre.
 * Dispose stops it and adds the message and elapsed time to a static list that all instances
 * share. AfficherMessages shows that list in one information box through Prompt, so Prompt must be
 * initialised first.
 */
using MyCore.FW.Classe;
using GalroVik.FW.Classe;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GalroVik.FW.Diagnostics
{
    public sealed class ChronometreAutomatique : IDisposable
    {
        public ChronometreAutomatique(string message)
        {
            _chronometre = new Chronometre(true);
            _message = message;
        }

        /// <summary>
        /// Entries from all instances build up here, and AfficherMessages does not clear the list.
        /// </summary>
        static readonly List<Tuple<string, TimeSpan>> _messages = new List<Tuple<string, TimeSpan>>();
        readonly Chronometre _chronometre;
        readonly string _message;
        
        public void Dispose()
        {
            _chronometre.Stop();
            // Each Dispose call adds a new entry, so disposing twice records the message twice.
            _messages.Add(Tuple.Create(_message, _chronometre.Duree));
        }

        public static void AfficherMessages()
        {
            if (_messages.Count == 0)
                return;
            // Messages appear one per line, followed by a blank line and a looked-up label, then
            // every duration joined with no separator between them.
            Prompt.ShowInformation(string.Join(Environment.NewLine, _messages.ToList().Select(p => p.Item1)) + Environment.NewLine + Environment.NewLine + 
                StringLookup.anc(383535946) + string.Join(string.Empty, _messages.Select(p => p.Item2)));
        }
    }
}
