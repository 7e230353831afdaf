/*
 * Declares the view-model contracts for model fields: a covariant base shared by field kinds, a
 * leaf field carrying SQL, index, type and localisation settings plus its rules, and a nested
 * interface for fields that expose an SQL-name rule.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

using MyKernel.RUI.VueModele.MyEnum;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The out modifier allows a view model over a type derived from ChampBase to be used wherever
    /// one over ChampBase is expected.
    /// </summary>
    public interface IChampModeleBaseVM<out T> : IMyCompositeVM, IOuvrable, IIdentifiable, INomModifiable, IVueModeleBase<T>, INotifyPropertyChanged where T : ChampBase
    {
        bool IsChampVisible { get; set; }
    }

    public interface IChampModeleVM : IChampModeleBaseVM<Champ>, IMyFeuille
    {
        MyKernel.BI.BI.MyEnum.EnumQualification Qualification { get; set; }
        String? Description { get; set; }
        String? NomSQL { get; set; }
        Boolean IsClePrimaire { get; set; }
        Boolean IsIndex { get; set; }
        String NomIndex { get; set; }
        EnumTypeComposeChampVM Type { get; set; }
        EnumGeolocalisation Geolocalisation { get; set; }
        EnumPays LocalisationPays { get; set; }
        /// <summary>
        /// Get-only, so callers edit this collection in place rather than replacing it.
        /// </summary>
        ObservableCollection<RegleBase> Regles { get; }
    }

    namespace Interface
    {
        public interface IChampAvecRegleNomSQLVM : IChampVM
        {
            Regles.RegleNomSQLValide RegleNomSQL { get; }
        }
    }
}
