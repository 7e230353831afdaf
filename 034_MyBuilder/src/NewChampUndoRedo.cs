/*
 * Undo/redo action that inserts a new field into a list, or into a group within it, at a stored
 * position. The first Do builds the field, either with defaults or as a clone, and caches its view
 * model. Later redos reinsert that same object and undo removes it. Subclasses only supply
 * CreateItem to wrap a field in their item type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyTranslation.FW;

abstract class NewChampUndoRedo<TVueModele, TVueModeleEnfant, TVueModeleGroupe, TList> : UndoRedoBase
    where TVueModele : class, TVueModeleEnfant
                       , ISelectable
                       , INom
                       , IVueModeleBase<Champ>
    where TVueModeleGroupe : class, TVueModeleEnfant
                             , IMyGroupe
                             , IVueModeleBase<ChampBase>
                             , IMyCompositeVM
    where TList : IList<TVueModeleEnfant>
{
    private readonly Champ _champ;
    protected readonly TVueModeleGroupe ParentGroup;

    private readonly IGestionnaireChamp _gestionnaireChamp;
    private readonly TList _listeAvantGroupe;
    private readonly TList _listeEnfantsGroupe;
    private readonly int _index;

    protected readonly ISelecteur Selector;

    private TVueModele? _vm;

    protected abstract TVueModele CreateItem(Champ champ);

    internal NewChampUndoRedo(TVueModeleGroupe? groupe, TList liste, IGestionnaireChamp gestionnaire,
        int index, Champ? champ, ISelecteur selecteur, TVueModele? vm)
    {
        _gestionnaireChamp = gestionnaire;
        ParentGroup = groupe;
        _listeAvantGroupe = liste;
        // With a group, inserts go into the group's own children, and its Liste must be a TList or
        // the cast throws. Without one they go into the top list.
        _listeEnfantsGroupe = groupe != null ? (TList)groupe.Liste : _listeAvantGroupe;
        _champ = champ;
        _index = index;
        Selector = selecteur;
        _vm = vm;
    }

    /// <summary>
    /// Flattens a mixed list into field view models, descending into groups, e.g. [A, G[B, C]]
    /// yields A, B, C.
    /// </summary>
    private static void RecupererVMGroupe(ICollection<TVueModele> restant, IEnumerable<TVueModeleEnfant> liste)
    {
        foreach (var item in liste)
        {
            if (item is TVueModele champ)
            {
                restant.Add(champ);
            }
            else if (item is TVueModeleGroupe groupe)
            {
                RecupererVMGroupe(restant, groupe.Liste.OfType<TVueModeleEnfant>());
            }
        }
    }

    protected override void InternalDo()
    {
        // A view model given to the constructor, or built by an earlier Do, is reused without
        // building a field.
        if (_vm == null)
        {
            List<TVueModele> autre = [];
            RecupererVMGroupe(autre, _listeAvantGroupe);
            // Names are checked across the whole top list, nested groups included.
            var nomDefaut = NomHelper.NouveauNom(autre, Champ.NomParDefaut, false);
            Champ champ;
            if (_champ == null)
            {
                // A new field is attached to the parent group's bound field group if one exists.
                champ = new Champ(null, null, nomDefaut, ParentGroup?.ObjetBinded as ChampGroupe, _gestionnaireChamp)
                {
                    Type = EnumChamp.Reel,
                    Calcul = EnumCalcul.Moyenne,
                    Qualification = EnumQualification.Nominatif,
                    Masque = FabriqueMasqueAffichage.CreerMasque(EnumMasqueAffichage.GenericCalcul)
                };
            }
            else
            {
                champ = _champ.Cloner();
                champ.ChangeOwner(_gestionnaireChamp, false);
                champ.Calcul = EnumCalcul.Moyenne;
            }
            // The manager must implement IGenerateurIdentifiant<IChampBase> or the cast throws.
            GenerateurIdentifiant.GenererEtModifierId((IGenerateurIdentifiant<IChampBase>)_gestionnaireChamp, champ, true, nomDefaut);
            _vm = CreateItem(champ);
        }

        var listeFinale = _listeEnfantsGroupe;
        // The index must lie between 0 and the list's count for lists following the IList
        // contract.
        listeFinale.Insert(_index, _vm);
        if (ParentGroup is IOuvrable groupeOuvrable)
        {
            groupeOuvrable.IsOuvert = true;
        }

        _vm.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        var listeFinale = _listeEnfantsGroupe;
        // Removing the cached instance lets the next redo reinsert the identical object.
        listeFinale.Remove(_vm);
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Format(Traduction.rs_NouveauChamp_0_, _vm.Nom);
}
