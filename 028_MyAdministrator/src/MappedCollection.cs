/*
 * Observable collection of view models built from a list of objects, in which Convertir turns each
 * object into its view model by calling the function supplied at construction.
 */
using System;
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class MappedCollection<T1, T2> : MyObservableVueModeleCollectionSimpleBase<T1, T2> where T1 : class, IExportableBaseVM<T2> where T2 : class, INom
{
    private readonly Func<T2, T1> _Func;

    public MappedCollection(List<T2> objets, Func<T2, T1> func) : base(objets)
    {
        _Func = func;
    }

    public override T1 Convertir(T2 objet)
    {
        return _Func(objet);
    }
}
