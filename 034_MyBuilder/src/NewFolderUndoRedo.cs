/*
 * Undoable creation of a new group field in a local field tree, either in the root list or inside
 * a parent group. The first InternalDo builds the group with a generated identifier and a default
 * name that is unique across the tree, then caches the view model. Later redos add that same view
 * model again, and InternalUnDo removes it from the same target collection.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;
using MyKernel.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;


internal sealed class NewFolderUndoRedo : UndoRedoBase
{
    public NewFolderUndoRedo(MyObservableChampLocalCollection listeChampLocal,
        Modele modele,
        ConfigurationFichierBaseVM configurationFichierBaseVM,
        ISelecteur selecteur)
    {
        _listeChampLocal = listeChampLocal;
        _modele = modele;
        // Root-level constructor: the new group goes straight into listeChampLocal, with no parent
        // and no correspondence-table owner.
        _collectionParent = listeChampLocal;
        _configurationFichierBaseVM = configurationFichierBaseVM;
        _selecteur = selecteur;
    }

    public NewFolderUndoRedo(ChampGroupeLocalVM champ,
        MyObservableChampLocalCollection listeChampLocal,
        Modele modele,
        ConfigurationFichierBaseVM configurationFichierBaseVM,
        IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner,
        ISelecteur selecteur)
        : this(listeChampLocal, modele, configurationFichierBaseVM, selecteur)
    {
        _parent = champ;
        _tableCorrespondanceOwner = tableCorrespondanceOwner;
        // A null champ falls back to the root list, so this overload also covers creation at the
        // root.
        _collectionParent = champ == null ? listeChampLocal : champ.Liste;
    }

    #region Private Fields

    private readonly ISelecteur _selecteur;

    private readonly ChampGroupeLocalVM _parent;

    private readonly IReadOnlyTableCorrespondanceOwner _tableCorrespondanceOwner;

    private readonly MyObservableChampLocalCollection _listeChampLocal;

    private readonly MyObservableChampLocalCollection _collectionParent;

    private readonly Modele _modele;

    private readonly ConfigurationFichierBaseVM _configurationFichierBaseVM;

    /// <summary>
    /// Not readonly: null until the first InternalDo, then reused so that redo restores the same
    /// object.
    /// </summary>
    private ChampGroupeLocalVM _newObjectVM;

    #endregion

    #region Protected Methods

    protected override void InternalDo()
    {
        if (_newObjectVM == null)
        {
            var identifiant = _modele.GenererIdentifiant<IChampBase>(true,
                ChampGroupe.IdentifiantParDefaut,
                true);
            // The name is made unique against every group in the whole tree, not just the target
            // collection, with numbering starting at 1.
            var nom = NomHelper.NouveauNom(_listeChampLocal.EnumererArbreChamp<ChampBaseLocalBaseVM>().OfType<ChampGroupeLocalVM>(), ChampGroupe.NomParDefaut, false, false, 1);

            _newObjectVM = new ChampGroupeLocalVM(new ChampGroupe(identifiant, nom, _parent?.ObjetBinded, _modele), _tableCorrespondanceOwner, _configurationFichierBaseVM, _selecteur, EnumTypeExecution.Source, _parent);
        }

        _collectionParent.Add(_newObjectVM);
        // Opens the parent so the new group is visible, then selects it.
        if (_parent != null) _parent.IsOuvert = true;
        _newObjectVM.IsSelected = true;
    }

    protected override void InternalUnDo()
    {
        // Undo leaves the parent's open state as it was.
        _collectionParent.Remove(_newObjectVM);
    }

    protected override bool InternalIsUtile() => true;

    #endregion

    #region Public Methods

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_NouveauDossier);
    }

    #endregion
}
