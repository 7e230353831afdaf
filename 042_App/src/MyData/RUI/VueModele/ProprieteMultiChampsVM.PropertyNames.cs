/*
 * Computes a set of public static strings for the view model, one per field, by passing
 * ReflexionHelper's GetNomMembreAvecAjout a lambda that selects one property of
 * ProprieteMultiChampsVM. Each field's value comes from the property in its lambda, not from the
 * field's own name, and several names differ from their targets. The initializers run once for the
 * type, top to bottom in this file, before any of these fields is first read. Across parts of a
 * partial class, C# leaves the order of static initializers unspecified, so no field here should
 * rely on a static field declared in another part.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using MyCore;
using MyCore.FW;
using MyCore.FW.Helper;
using MyCore.FW.Statique;
using MyCore.FW.Statique.Classe;

using GalroVik.RUI.Classe;
using GalroVik.RUI.Classe.Mouse;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyIdentity.BI.Fonctionnalite.IFonctionnalite;

using MyKernel.BI;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Cache;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Fonctionnalite;
using MyKernel.BI.BI.Fonctionnalite.IFonctionnalite;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Process.Fonctionnalite;

using MyKernel.RUI.Fonctionnalite;
using MyKernel.RUI.Fonctionnalite.IFonctionnalite;
using MyKernel.RUI.MyException;
using MyKernel.RUI.Ribbon;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Statique;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.BilanQualite;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
    {

        /// <summary>
        /// Yields the string for SelectedChampUnique, the member in the lambda. Because the lambda
        /// refers to the property directly, renaming or removing SelectedChampUnique breaks
        /// compilation here instead of leaving a stale literal.
        /// </summary>
        public static string TypeChampsPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.SelectedChampUnique);

        public static string FormulePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsSelectionHomogene);

        public static string AgregationPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsSelectionUniqueHomogene);

        /// <summary>
        /// Despite the key-related name, this is computed from IsPlusieursSelectedChamps. Callers
        /// matching on this field get that property's string.
        /// </summary>
        public static string IsClePrimairePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsPlusieursSelectedChamps);

        public static string SelecteurPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsAnySelectedChamps);

        /// <summary>
        /// Computed from IsUnSeulChampSelected. TypeChampPropertyName and TypeChampsPropertyName
        /// (above) are two separate fields, tied to different properties.
        /// </summary>
        public static string TypeChampPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsUnSeulChampSelected);

        public static string SelectedChampPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsSelectionChampLocalisation);

        public static string NomIndexPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsSelectionChampLocalisationEtCanNormalize);

        /// <summary>
        /// Derived from IsDataBasName. Since the field is not readonly, an assignment anywhere
        /// replaces this value for every user of the type.
        /// </summary>
        public static string ReglePlageQualitePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsDataBasName);

        public static string RaiseChampsPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsListeTypeEnabled);

        public static string RegleValidationPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsChampTypeTexteUnique);

        /// <summary>
        /// Tied to IsAllChampTypeTexte, while the next field uses
        /// IsAllChampTypeTexteOuLocalisation. Keep each pair aligned with its lambda when either
        /// property changes.
        /// </summary>
        public static string IsUnSeulChampPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsAllChampTypeTexte);

        public static string IsListeTypeEnabledPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsAllChampTypeTexteOuLocalisation);

        public static string NomPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Nom);

        public static string NomSqlChangedPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.NomSQL);

        /// <summary>
        /// labelRow, labelGroup and labelSection are computed from Taille, IsTypePersonnalised and
        /// TypePersonnalised, in that order.
        /// </summary>
        public static string labelRow = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Taille);

        public static string labelGroup = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsTypePersonnalised);

        public static string labelSection = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.TypePersonnalised);

        public static string GroupePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Qualification);

        public static string descriptionPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Description);

        /// <summary>
        /// The three mask fields map one to one onto CategorieMasque, DecimaleMasque and
        /// DeviseMasque.
        /// </summary>
        public static string categorieMasqueName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.CategorieMasque);

        public static string decimaleMasqueName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.DecimaleMasque);

        public static string deviseMasqueName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.DeviseMasque);

        public static string formuleName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Formule);

        /// <summary>
        /// fixerTrisName is taken from IsFormuleSQL, and IsChampTypeTextePropertyName below from
        /// Tri. Go by the lambda when choosing which field to use.
        /// </summary>
        public static string fixerTrisName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsFormuleSQL);

        public static string IsChampTypeTextePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Tri);

        /// <summary>
        /// labelSortOrder and labelSortField come from TriPourBuilder and
        /// IsFixerValeursTrisPourBuilder.
        /// </summary>
        public static string labelSortOrder = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.TriPourBuilder);

        public static string labelSortField = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsFixerValeursTrisPourBuilder);

        public static string CanResetPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.ReferentielLocalisation);

        /// <summary>
        /// labelPays and labelCountry are distinct: the first is computed from
        /// PaysReferenceLocalisation, the second from IsPaysReferenceLocalisationEnabled.
        /// </summary>
        public static string labelPays = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.PaysReferenceLocalisation);

        public static string labelCountry = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsPaysReferenceLocalisationEnabled);

        public static string champReferenceLocalisationName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.ChampReferenceLocalisation);

        public static string champsReferencesName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsChampReferenceLocalisationEnabled);

        /// <summary>
        /// DestinationPropertyName holds the string for IsCanSetAggregation. MasquePropertyName,
        /// next, holds the one for Agregation.
        /// </summary>
        public static string DestinationPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsCanSetAggregation);

        public static string MasquePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.Agregation);

        /// <summary>
        /// The four index fields, in order, come from IsAucunIndexCle, IsIndex, NomIndex and
        /// IsClePrimaire. None of their suffixes matches its target.
        /// </summary>
        public static string IndexPropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsAucunIndexCle);

        public static string IndexClePrimairePropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsIndex);

        public static string IndexAucunPropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.NomIndex);

        public static string IndexPropertyNamesExtra = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsClePrimaire);

        /// <summary>
        /// GohPropertyName is computed from IsVisible.
        /// </summary>
        public static string GohPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsVisible);

        /// <summary>
        /// formuleSqlName and formuleLangueName are taken from IsFormuleTrim and IsFormuleNormalize
        /// respectively.
        /// </summary>
        public static string formuleSqlName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsFormuleTrim);

        public static string formuleLangueName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsFormuleNormalize);

        /// <summary>
        /// The fields ending in 2 carry the strings for SelectedLangueProjet, NomTraduit and
        /// DescriptionTraduite. A suffix on a field name does not change what the helper receives.
        /// </summary>
        public static string SelectedLangueProjet2 = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.SelectedLangueProjet);

        public static string NomTraduit2 = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.NomTraduit);

        public static string DescriptionTraduite2 = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.DescriptionTraduite);

        /// <summary>
        /// The quality fields, from here to QualitePlageChamp's, follow their lambdas.
        /// IsCanSetActionSiNonConforme, ActionSiNonConforme, IsCanSetValeurParDefaut and
        /// ValeurParDefautSiNonConforme come first.
        /// </summary>
        public static string QualiteIsDansPlagePropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsCanSetActionSiNonConforme);

        public static string ActionSiNonConformePropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.ActionSiNonConforme);

        public static string IsCanSetValeurParDefautPropertyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsCanSetValeurParDefaut);

        public static string FormulaBoolPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.ValeurParDefautSiNonConforme);

        /// <summary>
        /// FormulaPropertyName is computed from QualiteIsUnique, and QualiteIsUniqueNotifyNames
        /// from QualiteIsDansPlage. Each field is one step off from the property its name suggests.
        /// </summary>
        public static string FormulaPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.QualiteIsUnique);

        public static string QualiteIsUniqueNotifyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.QualiteIsDansPlage);

        /// <summary>
        /// IsCanSetActionNotifyNames and IsCanSetPlageNotifyNames come from QualitePlageModele and
        /// QualitePlageChamp.
        /// </summary>
        public static string IsCanSetActionNotifyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.QualitePlageModele);

        public static string IsCanSetPlageNotifyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.QualitePlageChamp);

        /// <summary>
        /// Yields the string for QualiteSourcePlage.
        /// </summary>
        public static string ReglePlageNotifyNames = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.QualiteSourcePlage);

        /// <summary>
        /// FormuleValidationPropertyName is tied to IsChampTypeLocalisationUnique, and
        /// QualitePropertyName to IsQualiteChampLocalisationActive.
        /// </summary>
        public static string FormuleValidationPropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsChampTypeLocalisationUnique);

        public static string QualitePropertyName = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.IsQualiteChampLocalisationActive);

        /// <summary>
        /// Last initializer in this part, computed from TypeChamps. It is a different property from
        /// SelectedChampUnique, which TypeChampsPropertyName uses.
        /// </summary>
        public static string labelTypeChamp = MyCore.FW.Helper.ReflexionHelper<ProprieteMultiChampsVM>.GetNomMembreAvecAjout(p => p.TypeChamps);
    }
}
