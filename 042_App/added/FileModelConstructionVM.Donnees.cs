using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;

/// <summary>
/// The file model's preloaded rows: those that the file configuration's preview shows are kept in the cache on a
/// configuration change, dropped on its undo (read again from the file at the next field creation). The file model's
/// reader, opened on the model's own source file as its configuration sets it, to read the preloaded
/// rows from which the destination fields' types are guessed; a reader that fails to open is closed and its error
/// handed on.
/// </summary>
internal sealed partial class FileModelConstructionVM
{
    internal void SetData(IEnumerable<IEnumerable<object>>? donnees) => _Data = donnees;

    private RetourAvecErreurDisposable<RequeteurClientBase> Requeteur
    {
        get
        {
            ModeleFichier modeleFichier = (ModeleFichier)ObjetBinded;
            Projet projet = (Projet)_ProjetDataDC.ObjetBinded;
            RetourAvecErreur<GestionnaireFichierSource> gestionnaire = GestionnaireFichierSource.Creer(projet, modeleFichier);
            if (!gestionnaire.IsOperationReussie)
                return new RetourAvecErreurDisposable<RequeteurClientBase>(gestionnaire);
            RequeteurClientBase requeteur = RequeteurHelper.CreerRequeteur(null, modeleFichier.TypeRequeteur, modeleFichier.GetTimeOut());
            IParametreRequeteur parametre = modeleFichier.TypeRequeteur switch
            {
                EnumTypeRequeteur.Excel => new ParametreRequeteurExcel(projet.IdentifiantConnexion, modeleFichier, new List<Champ>(), gestionnaire.Retour),
                EnumTypeRequeteur.Texte => new ParametreRequeteurTexte(projet.IdentifiantConnexion, modeleFichier, new List<Champ>(), gestionnaire.Retour),
                _ => new ParametreRequeteurWebService(modeleFichier, new List<Champ>())
            };
            RetourAvecErreur initialisation = requeteur.InitialiserRequetePourConfiguration(parametre);
            if (!initialisation.IsOperationReussie)
            {
                requeteur.Dispose();
                return new RetourAvecErreurDisposable<RequeteurClientBase>(initialisation);
            }
            return new RetourAvecErreurDisposable<RequeteurClientBase>(requeteur);
        }
    }
}
