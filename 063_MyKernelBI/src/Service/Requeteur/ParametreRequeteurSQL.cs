/*
 * Holds the settings of one SQL query: the request text, connection, database, nullable field
 * indexes, timeout and an error flag. All are set once in the constructor and read through
 * internal getters.
 */
#nullable enable
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Service.Requeteur.Interface;
using System;
using System.Collections.Generic;
namespace MyKernel.BI.Service.Requeteur
{
    public sealed class ParametreRequeteurSQL : IParametreRequeteur
    {
        private readonly string _requete;
        private readonly ConnexionBaseDeDonnee _connexion;
        private readonly IReadOnlyBaseDeDonnee _baseDeDonnee;
        /// <summary>
        /// The caller's list is kept by reference, not copied, so later changes to it show through
        /// GetChampsNull.
        /// </summary>
        private readonly List<int> _champsNull;
        /// <summary>
        /// Unlike the optional timeout passed to the factories, this timeout always has a value.
        /// </summary>
        private readonly TimeSpan _timeOut;
        private readonly bool _isArreterSiErreur;

        internal string GetRequete() => _requete;

        internal ConnexionBaseDeDonnee GetConnexion() => _connexion;

        internal IReadOnlyBaseDeDonnee GetBaseDeDonnee() => _baseDeDonnee;

        internal List<int> GetChampsNull() => _champsNull;

        internal TimeSpan GetTimeOut() => _timeOut;

        internal bool IsArreterSiErreur2() => _isArreterSiErreur;

        public ParametreRequeteurSQL(string requete, ConnexionBaseDeDonnee connexion, IReadOnlyBaseDeDonnee baseDeDonnee, List<int> champsNull, TimeSpan timeOut, bool isArreterSiErreur)
        {
            _requete = requete;
            _connexion = connexion;
            _baseDeDonnee = baseDeDonnee;
            _champsNull = champsNull;
            _timeOut = timeOut;
            _isArreterSiErreur = isArreterSiErreur;
        }
    }
}
