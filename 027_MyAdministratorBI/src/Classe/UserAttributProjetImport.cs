/*
 * Carries one imported row that links a login, returned as the key, to a first-name value and a
 * dictionary of string lists. The getters return the stored values unchanged.
 */
using System.Collections.Generic;
using MyAdministrator.BI.Interface;

namespace MyAdministrator.BI.Classe
{
    public readonly struct UserAttributProjetImport : IElementImport
    {
        private readonly string                              _Login;
        private readonly string                              _Prenom;
        /// <summary>
        /// The struct is read-only, but the dictionary is kept by reference. Changes made through
        /// GetValeursAttributs are therefore seen by every copy and by the caller that passed it
        /// in.
        /// </summary>
        private readonly Dictionary<string, List<string>>    _ListeAttributs;

        internal UserAttributProjetImport(string login, string prenom, Dictionary<string, List<string>> listeAttributs)
        {
            _Login = login;
            _Prenom = prenom;
            _ListeAttributs = listeAttributs;
        }

        internal string GetCle()
        {
            return _Login;
        }

        internal string GetValeur()
        {
            return _Prenom;
        }

        internal Dictionary<string, List<string>> GetValeursAttributs()
        {
            return _ListeAttributs;
        }
    }
}
