/*
 * Checks whether the model under edit appears among the models gathered from the current
 * selection, and marks the rule as broken when it does. InternalVerifier reads the stored
 * selector, which may hold one item or several, collects what GetModeleLies returns for each
 * selected ItemModeleDataVM, then sets IsRespected and Description from the result.
 */
using MyCore.FW.Helper;
using MyData.RUI.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class CircularReferenceRule : RegleBase
{
    #region Champs

    private readonly ISelecteur _selecteur;
    private readonly ModeleDataItemVM _modele;
    private readonly ProjetDataDC _projetDataDC;

    #endregion

    #region Constructeur

    public CircularReferenceRule(ModeleDataItemVM modele, ProjetDataDC projetDataDC, ISelecteur selecteur)
    {
        _modele = modele;
        _projetDataDC = projetDataDC;
        _selecteur = selecteur;
    }

    #endregion

    #region Methode

    protected override void InternalVerifier()
    {
        // A set, so a model reached from several selected items is held once; only membership
        // matters here.
        var modeles = new HashSet<Modele>();
        // A single selection contributes only when its item is an ItemModeleDataVM; any other
        // selector type leaves the set empty and the rule passes.
        if (_selecteur is SelecteurUnique<IItemProjetVM<ItemProjetBase>> selecteurUnique
            && selecteurUnique.SelectedItem is ItemModeleDataVM modeleSelect)
        {
            modeles.AddRange(GetModeleLies(modeleSelect));
        }
        else if (_selecteur is SelecteurMultiple<IItemProjetVM<ItemProjetBase>> selecteurMultiple)
        {
            // OfType skips selected items that are not ItemModeleDataVM, so a mixed selection is
            // not rejected.
            foreach (ItemModeleDataVM itemModeleDataVM in selecteurMultiple.SelectedItems.OfType<ItemModeleDataVM>())
            {
                modeles.AddRange(GetModeleLies(itemModeleDataVM));
            }
        }

        // Si dans les modèles dépendant du modèle à vérifier le contient, c'est qu'il y a une erreur
        if (modeles.Contains(_modele.ObjetBinded))
        {
            IsRespected = false;
            Description = Traduction.rs_ErreurReferenceCirculaire;
            return;
        }

        // Both values are reset so that a rule that failed on an earlier check shows no message
        // once it passes.
        IsRespected = true;
        Description = string.Empty;
    }

    #endregion
}
