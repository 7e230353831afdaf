/*
 * Turns a list of queries into RequeteVM entries. Each one is bound to the construction model it
 * was built for. The collection is filled only after that model is stored, because Convertir reads
 * it.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;

namespace MyData.RUI.VueModele;

public sealed class MyObservableRequetesCollection : MyObservableVueModeleCollectionSimpleBase<RequeteVM, Requete> {
    private readonly ConstructionModeleVM _constructionModele;

    internal MyObservableRequetesCollection(List<Requete> requetes, ConstructionModeleVM constructionModele) : base(requetes) {
        _constructionModele = constructionModele;
        this.PeuplerCollection();
    }

    public override RequeteVM Convertir(Requete objet) {
        // Every query converted shares the editor's query selector.
        return new RequeteVM(_constructionModele, objet, _constructionModele.GetSelecteurRequetes());
    }
}
