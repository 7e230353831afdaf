/*
 * Contract for an identifiable, named item that carries read-only obsolete and to-delete flags, a
 * settable update flag, an observable rule collection and a separate rule list.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal interface IMaintenableItem : IIdentifiable, INom, INomComplet
{
    bool IsObsolete { get; }

    bool IsASupprimer { get; }

    bool IsAMettreAJour { get; set; }

    ObservableCollection<RegleBase> Regles { get; }

    List<RegleBase> ReglesInfo { get; }
}
