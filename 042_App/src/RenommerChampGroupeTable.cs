using System;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.Template;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Action renommant un groupe de champs de la table
/// </summary>
internal class RenommerChampGroupeTable : RenameAction<ChampGroupeTableVM>
{
    /// <summary>
    /// The base class carries the renaming itself; this type only fixes the target to a table field
    /// group.
    /// </summary>
    public RenommerChampGroupeTable(ChampGroupeTableVM cible, string nouveauNom, string @delegate = null)
        : base(cible, nouveauNom, @delegate)
    {
    }
}
