/*
 * A view model that wraps a Champ for binding. The base ChampSubstitutionBaseVM receives the field
 * and the selector, and this class keeps its own reference to the field. It exposes the field
 * itself and two values read from it, and each value is read again on every access.
 */
using MyData.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using System.Linq.Expressions;
using System.Windows;
using MyTranslation.FW;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.MyEnum;
using GalroVik.FW;
using MyKernel.RUI.VueModele;
using MyData.BI;
using MyKernel.BI.BI.Indicateurs;
using System.Runtime.CompilerServices;

namespace App.Views
{
    /// <summary>
    /// Classe des attributs utilisé pour l'analyse impact de suppression
    /// </summary>
    internal sealed class FieldSubstitutionVM : ChampSubstitutionBaseVM
    {
        private readonly Champ champ;

        #region Constructeurs

        internal FieldSubstitutionVM(Champ champ, ISelecteur selecteur)
            : base(champ, selecteur)
        {
            this.champ = champ;
        }

        #endregion

        #region Propriétés
        public Champ ObjetBinded => this.champ;

        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get
            {
                // This getter caches nothing. Each read converts the field's aggregated type into
                // the view-model enum, and the field's localisation referential is passed along to
                // the conversion.
                return TypeComposeChampVMHelper.ConvertTypeToVM(ObjetBinded.TypeAvecAgregation, ObjetBinded.ReferentielLocalisation);
            }
        }

        public EnumQualification Qualification
        {
            get { return ObjetBinded.Qualification; }
        }
        #endregion
    }
}
