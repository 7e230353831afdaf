using System.Linq;
using MyData.RUI.UndoRedo;
using MyData.RUI.VueModele;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// Undo Redo permettant de changer le tri d'un champ.
/// </summary>
internal sealed class ModifierTriChampAction : MyData.RUI.UndoRedo.ModifierProprieteChampBase<MyKernel.BI.BI.MyEnum.EnumTri>
{
    /// <summary>
    /// Vue model du selecteur de tri.
    /// </summary>
    private readonly TriChampVM _SelecteurTriDC;

    /// <summary>
    /// VueModel du tri personnalise.
    /// </summary>
    private readonly MyData.RUI.VueModele.ProprieteMultiChampsVM _TriPersonnaliseDC;

    /// <summary>
    /// Tri sélectionné à la création.
    /// </summary>
    private readonly MyKernel.BI.BI.MyEnum.EnumTri _TriSelectionne;

    /// <summary>
    /// Ancienne proprieté tri du champ.
    /// </summary>
    private readonly MyKernel.BI.BI.Classe.TriFixer _AncienTriFixer;

    /// <summary>
    /// Constructeur.
    /// </summary>
    /// <param name="selecteurTriDC">Vue model du selecteur de tri.</param>
    /// <param name="triPersonnaliseDC">VueModel du tri personnalise.</param>
    /// <param name="champ">Champ a modifier.</param>
    /// <param name="constructionModeleVM">ConstructionModeleVm associé.</param>
    /// <param name="isRedoAutomatiquement">True si le redo du undo doit etre appelé immédiatement, false sinon.</param>
    public ModifierTriChampAction(TriChampVM selecteurTriDC, MyData.RUI.VueModele.ProprieteMultiChampsVM triPersonnaliseDC, MyData.RUI.VueModele.IChampModeleVM champ, MyData.RUI.VueModele.ConstructionModeleVM constructionModeleVM, bool isRedoAutomatiquement)
        : base(champ, ((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)champ).ObjetBinded.TriPourBuilder.TypeTri, selecteurTriDC.SelecteurTypeTri.SelectedItem.Valeur, string.Format(MyTranslation.FW.Traduction.rs_ModiferTriSurX, (object)((MyKernel.BI.BI.Interface.INomModifiable)champ).Nom), constructionModeleVM)
    {
        // The selector view model is kept so that a later redo can read the custom sort values the
        // user entered.
        this._SelecteurTriDC = selecteurTriDC;
        this._TriPersonnaliseDC = triPersonnaliseDC;
        // The previous TriFixer is captured before any change so that undo can restore its custom
        // values; it stays null when the field's current sort is not a TriFixer.
        this._AncienTriFixer = ((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)champ).ObjetBinded.TriPourBuilder as MyKernel.BI.BI.Classe.TriFixer;
        // The sort chosen at creation decides which set of custom values SetPropriete writes back.
        this._TriSelectionne = this._SelecteurTriDC.SelecteurTypeTri.SelectedItem.Valeur;
        // Passing true runs the redo at once when the caller asks for it, so the field takes the
        // new sort immediately.
        this.GestionDW(isRedoAutomatiquement, true);
    }

    /// <summary>
    /// Change le tri du champ.
    /// </summary>
    /// <param name="propriete">Propriete a serialiser.</param>
    protected override void SetPropriete(MyKernel.BI.BI.MyEnum.EnumTri propriete)
    {
        // A fresh sort instance replaces the old one on every set, so any custom values must be
        // copied back in afterwards.
        Champ champ = ((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)this._Champ).ObjetBinded;
        ((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)this._Champ).ObjetBinded.TriPourBuilder = champ.InstancierTri(propriete);

        // Only a fixed sort carries custom values and the show-without-value flag; other sort
        // types need nothing more.
        if (propriete == EnumTri.FixerValeur)
        {
            MyKernel.BI.BI.Classe.TriFixer triFixer = (MyKernel.BI.BI.Classe.TriFixer)((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)this._Champ).ObjetBinded.TriPourBuilder;

            // Gerer la sauvegarde du tri perso.
            if (propriete == this._TriSelectionne)
            {
                // Going forward to the selected sort: the values are taken from the selector in
                // its current order.
                triFixer.ValeursTriPersonnalise.Clear();
                triFixer.ValeursTriPersonnalise.AddRange(this._SelecteurTriDC.Valeurs.Select(x => x.Nom));
                triFixer.IsAfficherSansValeur = ((MyKernel.RUI.VueModele.TriFixerBaseDC)((MyKernel.RUI.VueModele.TriPersonnaliseDC)this._SelecteurTriDC.TriDC)).IsAfficherSansValeur;
            }
            else
            {
                // Going back: the values and flag saved at construction are restored, so undo
                // returns the exact earlier custom order.
                triFixer.ValeursTriPersonnalise.Clear();
                triFixer.ValeursTriPersonnalise.AddRange(this._AncienTriFixer.ValeursTriPersonnalise);
                triFixer.IsAfficherSansValeur = this._AncienTriFixer.IsAfficherSansValeur;
            }
        }

        // The custom sort view is refreshed only when one was supplied, which is why the null
        // check is there.
        this._TriPersonnaliseDC?.RefreshTriPourBuilderProperties();
    }

    /// <summary>
    /// Retourne le tri du champ
    /// </summary>
    protected override MyKernel.BI.BI.MyEnum.EnumTri GetPropriete()
    {
        return ((MyKernel.RUI.VueModele.Interface.IVueModeleBase<MyKernel.BI.BI.Classe.Champ>)this._Champ).ObjetBinded.TriPourBuilder.TypeTri;
    }

    /// <summary>
    /// Verifie si ce undo redo est utile a conserver.
    /// </summary>
    /// <returns>Retourne true s'il est utile de conserver cet undo redo dans la liste undo redo.</returns>
    protected override bool InternalIsUtile()
    {
        // Always kept, because the custom values can change even when the sort type itself stays
        // the same.
        return true;
    }

    /// <summary>
    /// Fabrique un nouvel undo redo similaire a cette instance
    /// Ce nouvel undo redo représente le changement de configuration réelle du champ à l'instant T.
    /// </summary>
    /// <param name="champ">Champ.</param>
    /// <param name="ancienneValeur">Ancienne valeur.</param>
    /// <param name="nouvelleValeur">Nouvelle valeur.</param>
    /// <param name="libelle">Libellé</param>
    /// <param name="constructionModeleVM">ConstructionModeleVm associé.</param>
    /// <param name="isRedoAutomatiquement">True si le redo du undo doit etre appelé immédiatement, false sinon.</param>
    protected override MyData.RUI.UndoRedo.ModifierProprieteChampBase<MyKernel.BI.BI.MyEnum.EnumTri> GetActionModifierProprieteChampData(MyData.RUI.VueModele.IChampModeleVM champ, MyKernel.BI.BI.MyEnum.EnumTri ancienneValeur, MyKernel.BI.BI.MyEnum.EnumTri nouvelleValeur, string libelle, MyData.RUI.VueModele.ConstructionModeleVM constructionModeleVM, bool isRedoAutomatiquement)
    {
        // The given values and the redo flag are ignored; the rebuilt action reads the field's
        // live state and always redoes at once.
        return new ModifierTriChampAction(this._SelecteurTriDC, this._TriPersonnaliseDC, champ, this._ConstructionModeleVM, true);
    }
}
