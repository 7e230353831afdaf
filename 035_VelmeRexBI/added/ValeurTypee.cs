using System.ComponentModel;
using System.Globalization;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// The text of a value saved with its kind by ValeurTypeeHelper (ResultValueDTO, ValeurDTO): read back from its key
    /// as it stands (through its TypeConverter), then turned into the saved kind by ChargerValeurTypee.
    /// </summary>
    [TypeConverter(typeof(ValeurTypeeConverter))]
    internal readonly struct ValeurTypee
    {
        public ValeurTypee(string texte) => Texte = texte;

        public string Texte { get; }
    }

    internal sealed class ValeurTypeeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => value is string texte ? new ValeurTypee(texte) : base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// A value of any simple type saved with its kind, so that it is read back in the same type ("Stores the runtime type
    /// next to the value, so a reload can restore the same type"): the kind is MyPersistance.FW's EnumTypeRetour, written
    /// by GroupePersistantDico.AjouterValeurInconnue under CLE_TYPE.
    /// </summary>
    internal static class ValeurTypeeHelper
    {
        /// <summary>Key of the kind; its own name, like the other keys.</summary>
        public const string CLE_TYPE = nameof(CLE_TYPE);

        public static void AjouterValeurTypee(GroupePersistantDico groupe, object valeur, string cleValeur, string cleType)
            => groupe.AjouterValeurInconnue(valeur, cleType, cleValeur);

        public static void ChargerValeurTypee(ValeurTypee valeur, GroupePersistantDico groupe, out object res)
        {
            EnumTypeRetour type = groupe.GetProprieteAndRemove(CLE_TYPE, null, EnumTypeRetour.CHARGER_VALEUR_INCONNU);
            res = type.ConvertirTexte(valeur.Texte);
        }
    }

    /// <summary>Persistence keys of ResultEngineKPIDTO and ResultEngineConditionValeurParDefautDTO (its value's kind under ValeurTypeeHelper.CLE_TYPE, where ValeurTypeeHelper reads it back): each key is the DataMember name of its property, the class key its ClasseAutomatized Cle.</summary>
    internal static class Constante
    {
        public const string CHAMP_KPI_REFERENCEUNIQUEREQUETE = "requestId";
        public const string CHAMP_KPI_PREMIERERESULTAT = "firstValue";
        public const string CHAMP_KPI_PREMIERECOMPARAISON_VALEUR = "comparaison1Valeur";
        public const string CHAMP_KPI_PREMIERECOMPARAISON_VARIATION = "comparaison1Variation";
        public const string CHAMP_KPI_PREMIERECOMPARAISON_ECART = "comparaison1Ecart";
        public const string CHAMP_KPI_PREMIERECOMPARAISON_REALISATION = "comparaison1Completion";
        public const string CHAMP_KPI_DEUXIEMECOMPARAISON_VALEUR = "comparaison2Valeur";
        public const string CHAMP_KPI_DEUXIEMECOMPARAISON_VARIATION = "comparaison2Variation";
        public const string CHAMP_KPI_DEUXIEMECOMPARAISON_ECART = "comparaison2Ecart";
        public const string CHAMP_KPI_DEUXIEMECOMPARAISON_REALISATION = "comparaison2Completion";
        public const string CHAMP_KPI_TENDANCE_SYMBOLE = "tendencySymbol";
        public const string CHAMP_KPI_MISE_EN_FORME_PRINCIPALE = "mainFormatting";
        public const string CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_1 = "comparator1Formatting";
        public const string CHAMP_KPI_MISE_EN_FORME_TENDANCE_COMPARATEUR_2 = "comparator2Formatting";
        public const string CHAMP_KPI_TITRE = "title";
        public const string RESULTENGINE_KPI_CLE = "ResultEngineKPI";
        public const string CHAMP_VALEURPARDEFAUT_REFERENCEUNIQUEREQUETE = "requestId";
        public const string CHAMP_VALEURPARDEFAUT_CHAMP = "field";
        public const string CHAMP_VALEURPARDEFAUT_VALEUR = "defaultValue";
        public const string CHAMP_VALEURPARDEFAUT_TYPE = ValeurTypeeHelper.CLE_TYPE;
        public const string RESULTENGINE_CONDITIONVALEURPARDEFAUT_CLE = "ResultEngineConditionValeurParDefaut";
    }
}
