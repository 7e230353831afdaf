using System;
using System.Data;
using System.Data.Common;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Helper;
using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La lecture d'une requête sur une connexion déjà ouverte par son appelant, son reader lu directement, et sa
    /// fermeture par using (047's SortieETLDatawarehouseBase) ; la connexion de l'appelant reste ouverte.
    /// </summary>
    public sealed partial class RequeteurSQL : IDisposable
    {
        public IDataReader? Reader => _reader;

        public RetourAvecErreur OuvrirRequete(DbConnection connexion)
        {
            _fournisseur = FabriqueConnecteur.GetConnecteur(_parametresConnexion, _baseDeDonnee.ReadOnlyParametre, _baseDeDonnee.Nom);
            RetourAvecErreurDisposable<DbCommand> retourCommande = _fournisseur.CreerDbCommand(connexion, _requete);
            if (!retourCommande.IsOperationReussie)
                return new RetourAvecErreur(retourCommande);
            _commande = retourCommande.Retour;

            RetourAvecErreurDisposable<IDataReader?> retourReader = ConnecteurHelper.OuvrirReader(_commande, _parametresConnexion.TimeOut);
            if (!retourReader.IsOperationReussie)
            {
                Fermer();
                return new RetourAvecErreur(retourReader);
            }
            _reader = retourReader.Retour;
            return RetourAvecErreur.OperationReussie;
        }

        public void Dispose() => Fermer();
    }
}
