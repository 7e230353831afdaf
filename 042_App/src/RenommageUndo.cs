/*
 * Renames a project item (model, folder or connection) as one undoable step and keeps dependent
 * data in line with the name. The constructor captures the old name and, depending on the item
 * type, the state that undo needs. For a model with a dynamic table name that is the old SQL table
 * name; for a connection it is the single database sharing its name. InternalDo and InternalUnDo
 * run the same sequence with the new or the old name. They optionally rename through persistence,
 * set the name on the view model, apply type-specific follow-up, then register the project list. A
 * persistence failure shows the error and marks the step aborted.
 */
using App.Views;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class RenommageUndo : UndoRedoBase
{
    /// <summary>
    /// Label for this step, built from the name the item had at construction.
    /// </summary>
    private readonly string _libelle;

    private readonly IItemProjetVM<ItemProjetBase> _itemProjetVM;

    private readonly string _nouveauNom;

    private readonly SourceProjetClient _sourceProjetClient;

    private readonly ProjetDataDC _projetDataDC;

    private readonly bool _isManageRenommageChampApi;

    private readonly string _ancienNom;

    /// <summary>
    /// Null unless the model's table name was dynamic at construction; undo checks for this before
    /// restoring it.
    /// </summary>
    private readonly string _ancienNomTableSQL;

    private readonly string _ancienNomBaseDeDonnee;

    /// <summary>
    /// Set only for a connection whose single database has the same name. It stays null otherwise,
    /// and then do and undo leave the databases alone.
    /// </summary>
    private readonly BaseDeDonnee _baseDeDonnee;

    internal RenommageUndo(IItemProjetVM<ItemProjetBase> itemProjetVM, string nouveauNom, SourceProjetClient sourceProjetClient, ProjetDataDC projetDataDC, bool isManageRenommageChampApi)
    {
        _itemProjetVM = itemProjetVM;
        // Trimmed once here, so do, undo and InternalIsUtile all apply and compare the trimmed
        // name.
        _nouveauNom = nouveauNom.Trim();
        _sourceProjetClient = sourceProjetClient;
        _projetDataDC = projetDataDC;
        _isManageRenommageChampApi = isManageRenommageChampApi;
        // Captured before any change; undo restores exactly this value.
        _ancienNom = _itemProjetVM.Nom;
        switch (_itemProjetVM.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                {
                    _libelle = string.Format(MyTranslation.FW.Traduction.rs_RenommageDuModeleX, _itemProjetVM.Nom);
                    // Every modified model in the project is loaded with its connection before the
                    // rename. The first failure shows the error, sets IsAborted and returns,
                    // leaving the remaining fields unset.
                    foreach (Modele item in ItemProjetHelper.EnumererArbreModele(sourceProjetClient.PersistanceProjet.Projet).Where((Modele l) => l.IsModified))
                    {
                        IRetourAvecErreur retourAvecErreur = sourceProjetClient.ChargerModeleEtConnexion(item, false);
                        if (!retourAvecErreur.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
                            base.IsAborted = true;
                            return;
                        }
                    }
                    Modele modele = (Modele)((IVueModeleBase<ItemProjetBase>)(object)_itemProjetVM).ObjetBinded;
                    // The current table name is saved only for a model with a data warehouse
                    // destination and a dynamic table name, because only then does do regenerate
                    // it.
                    if (modele.IsDestinationDW && ((DestinationETLDW)(object)modele.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur)
                    {
                        _ancienNomTableSQL = modele.ConfigurationETL.GetNomTableSQL();
                    }
                    break;
                }
            case EnumItemProjetType.Dossier:
                _libelle = string.Format(MyTranslation.FW.Traduction.rs_RenommageDuDossierX, _itemProjetVM.Nom);
                break;
            case EnumItemProjetType.Connexion:
                {
                    _libelle = string.Format(MyTranslation.FW.Traduction.rs_RenommageDeLaConnexionX, _itemProjetVM.Nom);
                    ConnexionItemVM connexionBaseDeDonneeVM = (ConnexionItemVM)(object)_itemProjetVM;
                    // A connection with zero or several databases never has its database renamed.
                    // Example: connection "Stock" holding only database "STOCK" matches when case
                    // is ignored, so that database is renamed with it; with a single database
                    // "Archive" it is not.
                    if (connexionBaseDeDonneeVM.NbBaseDeDonnees == 1)
                    {
                        BaseDeDonnee baseDeDonnee = ((ConnexionBaseDeDonnee)(object)((VueModeleBase<ConnexionBase>)connexionBaseDeDonneeVM).ObjetBinded).BaseDeDonnees.First();
                        if (string.Equals(baseDeDonnee.Nom, _ancienNom, StringComparison.OrdinalIgnoreCase))
                        {
                            _ancienNomBaseDeDonnee = baseDeDonnee.Nom;
                            _baseDeDonnee = baseDeDonnee;
                        }
                    }
                    break;
                }
            default:
                // Any other item type cannot be renamed through this step.
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override void InternalDo()
    {
        // When the flag is set, the rename goes through persistence first. If RenommerItemProjet
        // fails, the local name is left untouched and the step is aborted.
        if (_isManageRenommageChampApi)
        {
            RetourAvecErreur retourAvecErreur = ((PersistanceMySystemClientLectureEcriture)(object)_sourceProjetClient.PersistanceProjet.GetPersistance()).RenommerItemProjet(((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded, _nouveauNom);
            if (!retourAvecErreur.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
                base.IsAborted = true;
                return;
            }
            // After the persistence rename succeeds, RenommerItem is called on the same
            // persistence and the item is flagged as modified.
            _sourceProjetClient.PersistanceProjet.GetPersistance().RenommerItem(((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded, _nouveauNom);
            ((IModifiable)_itemProjetVM).IsModified = true;
        }
        ((IItemProjetVM)_itemProjetVM).SetNom(_nouveauNom);
        switch (_itemProjetVM.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                {
                    Modele modele = (Modele)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded;
                    if (modele.IsDestinationDW && ((DestinationETLDW)(object)modele.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur)
                    {
                        // The table name is regenerated after SetNom, so it is derived from the
                        // model's new name.
                        string nomTable = ((Projet)_projetDataDC.ObjetBinded).GenererNomTableSQL(modele, null);
                        modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(nomTable));
                    }
                    // A model counts as published when some hierarchy under DossiersPublied points
                    // to it. In that case its short-name display is refreshed and the publication
                    // is flagged modified with locking.
                    HierarchieVM hierarchieVM = _projetDataDC.DossiersPublied.EnumererHierarchies().FirstOrDefault<HierarchieVM>(h => h.Modele?.ObjetBinded == modele);
                    if (hierarchieVM != null)
                    {
                        hierarchieVM.RaiseNomModeleCourtChanged();
                        _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                    }
                    break;
                }
            case EnumItemProjetType.Connexion:
                if (_baseDeDonnee != null)
                {
                    // The parameter keyed "Mot de passe" (case ignored) is read with DeCrypter
                    // using the database's current name and stored again with Crypter using the
                    // new name. This must therefore run before the database's Nom changes.
                    if (_baseDeDonnee.Parametre.Any((KeyValuePair<string, string> l) => string.Equals(l.Key, "Mot de passe", StringComparison.OrdinalIgnoreCase)))
                    {
                        KeyValuePair<string, string> keyValuePair = _baseDeDonnee.Parametre.FirstOrDefault((KeyValuePair<string, string> l) => string.Equals(l.Key, "Mot de passe", StringComparison.OrdinalIgnoreCase));
                        string key = keyValuePair.Key;
                        string motDePasseClair = GalroVik.FW.Cryptage.MyDES.DeCrypter(keyValuePair.Value, _baseDeDonnee.Nom);
                        _baseDeDonnee.Parametre[key] = GalroVik.FW.Cryptage.MyDES.Crypter(motDePasseClair, _nouveauNom);
                    }
                    _baseDeDonnee.Nom = _nouveauNom;
                }
                // For connections and folders, the whole subtree is walked. If any model in it is
                // published, the publication is flagged modified.
                if (ItemProjetHelper.EnumererArbreItemProjet((Dossier)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded).OfType<Modele>().Any<Modele>(IsModelePublie))
                {
                    _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                }
                break;
            case EnumItemProjetType.Dossier:
                if (ItemProjetHelper.EnumererArbreItemProjet((Dossier)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded).OfType<Modele>().Any<Modele>(IsModelePublie))
                {
                    _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                }
                break;
        }
        // Reached on every path that was not aborted, after the type-specific updates.
        ItemProjetRegistry.Enregistrer(_projetDataDC.Liste);
    }

    /// <summary>
    /// Compares each published hierarchy's model with == against the given model.
    /// </summary>
    private bool IsModelePublie(Modele modele)
    {
        return _projetDataDC.DossiersPublied.EnumererHierarchies().Any(h => h.Modele?.ObjetBinded == modele);
    }

    protected override void InternalUnDo()
    {
        // Mirrors InternalDo using the old name. A failed persistence rename again aborts before
        // the local name is restored.
        if (_isManageRenommageChampApi)
        {
            RetourAvecErreur retourAvecErreur = ((PersistanceMySystemClientLectureEcriture)(object)_sourceProjetClient.PersistanceProjet.GetPersistance()).RenommerItemProjet(((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded, _ancienNom);
            if (!retourAvecErreur.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
                base.IsAborted = true;
                return;
            }
            _sourceProjetClient.PersistanceProjet.GetPersistance().RenommerItem(((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded, _ancienNom);
        }
        ((IItemProjetVM)_itemProjetVM).SetNom(_ancienNom);
        switch (_itemProjetVM.ItemProjetType)
        {
            case EnumItemProjetType.Modele:
                {
                    Modele modele = (Modele)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded;
                    // Restores the saved table name only if one was captured and the model still
                    // uses a dynamic name.
                    if (!string.IsNullOrEmpty(_ancienNomTableSQL) && modele.IsDestinationDW && ((DestinationETLDW)(object)modele.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur)
                    {
                        modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(_ancienNomTableSQL));
                    }
                    HierarchieVM hierarchieVM = _projetDataDC.DossiersPublied.EnumererHierarchies().FirstOrDefault<HierarchieVM>(h => h.Modele?.ObjetBinded == modele);
                    if (hierarchieVM != null)
                    {
                        hierarchieVM.RaiseNomModeleCourtChanged();
                        _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                    }
                    break;
                }
            case EnumItemProjetType.Connexion:
                if (_baseDeDonnee != null)
                {
                    if (_baseDeDonnee.Parametre.Any((KeyValuePair<string, string> l) => string.Equals(l.Key, "Mot de passe", StringComparison.OrdinalIgnoreCase)))
                    {
                        KeyValuePair<string, string> keyValuePair = _baseDeDonnee.Parametre.FirstOrDefault((KeyValuePair<string, string> l) => string.Equals(l.Key, "Mot de passe", StringComparison.OrdinalIgnoreCase));
                        string key = keyValuePair.Key;
                        // Here _baseDeDonnee.Nom still holds the new name. The password is
                        // decrypted with it and encrypted again with the old database name before
                        // Nom is set back.
                        string motDePasseClair = GalroVik.FW.Cryptage.MyDES.DeCrypter(keyValuePair.Value, _baseDeDonnee.Nom);
                        _baseDeDonnee.Parametre[key] = GalroVik.FW.Cryptage.MyDES.Crypter(motDePasseClair, _ancienNomBaseDeDonnee);
                    }
                    _baseDeDonnee.Nom = _ancienNomBaseDeDonnee;
                }
                if (ItemProjetHelper.EnumererArbreItemProjet((Dossier)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded).OfType<Modele>().Any<Modele>(IsModelePublie))
                {
                    _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                }
                break;
            case EnumItemProjetType.Dossier:
                if (ItemProjetHelper.EnumererArbreItemProjet((Dossier)(object)((IVueModeleBase<ItemProjetBase>)_itemProjetVM).ObjetBinded).OfType<Modele>().Any<Modele>(IsModelePublie))
                {
                    _projetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(isModified: true);
                }
                break;
        }
        ItemProjetRegistry.Enregistrer(_projetDataDC.Liste);
    }

    protected override bool InternalIsUtile()
    {
        // Ordinal comparison of the captured old name with the trimmed new one. Example: renaming
        // "Ventes" to "Ventes  " trims to "Ventes", so the step is not useful; renaming "ventes"
        // to "Ventes" still counts as a change.
        return _ancienNom != _nouveauNom;
    }

    public override string GetLibelle()
    {
        return _libelle;
    }
}
