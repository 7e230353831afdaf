/*
 * Turns visible ChampBase items into complement view models, choosing ChampComplementVM for a
 * Champ and ChampGroupeComplementVM for a ChampGroupe. Each new view model gets the group passed
 * to the constructor as its Parent, which builds a tree of nested groups.
 */
using System.Collections.Generic;
using MyCore.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele;

public sealed class MyObservableChampComplementCollection : MyObservableVueModeleCollectionSimpleBase<ChampBaseComplementBaseVM, ChampBase>
{
    private readonly ComplementModeleVM     _complementModeleVM;
    private readonly ChampGroupeComplementVM  _groupeComplementVM;
    private readonly ISelecteur             _selecteur;

    internal MyObservableChampComplementCollection(List<ChampBase> listeSource, ComplementModeleVM complementModeleVM, 
        ChampGroupeComplementVM groupeComplementVM, ISelecteur selecteur):base(listeSource)
    {
        // The fields are assigned before PeuplerCollection so that any conversion it triggers sees
        // them already set.
        _selecteur          = selecteur;
        _complementModeleVM = complementModeleVM;
        _groupeComplementVM   = groupeComplementVM;
        PeuplerCollection();
    }
    #region Méthodes surchargées

    public override ChampBaseComplementBaseVM Convertir(ChampBase objet)
    {
        // Converting an invisible item is treated as an internal error; the IsVisible override
        // below uses the same flag.
        if( !objet.IsVisible )
            throw new InterneException("");

        if( objet is Champ champ )
            return new ChampComplementVM( champ, _complementModeleVM, _selecteur )
            {
                Parent = _groupeComplementVM
            };

        if( objet is ChampGroupe champGroupe )
            return new ChampGroupeComplementVM( champGroupe, _complementModeleVM, _selecteur )
            {
                Parent = _groupeComplementVM
            };
        // Any ChampBase that is neither a Champ nor a ChampGroupe also raises an internal error.
        throw new InterneException("");
    }
    protected override bool IsVisible(ChampBase objet)
    {
        return objet.IsVisible;
    }
    #endregion
}
