using System.Globalization;
using System.Text;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Moteur.MyEnum
{
    /// <summary>
    /// La clause de la requête où une formule est écrite.
    /// </summary>
    public enum EnumTypeClause
    {
        Select,
        Where,
        Having
    }

    /// <summary>
    /// Comment le champ d'une formule est calculé : ligne à ligne, ou agrégé.
    /// </summary>
    public enum EnumModeCalcul
    {
        SimpleCalcul,
        Agrege
    }
}

namespace MyKernel.BI.Execution.Formule
{
    public sealed partial class FormuleChamp
    {
        /// <summary>
        /// Agrégé quand l'agrégation de la formule, ou à défaut celle du champ, agrège.
        /// </summary>
        public EnumModeCalcul ModeCalcul => (agregation ?? Champ.Agregation).IsAgreged() ? EnumModeCalcul.Agrege : EnumModeCalcul.SimpleCalcul;
    }
}

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// Les filtres d'un groupe vus par InterpreteurSQL : groupe, simple actif, ou groupe tenant au moins un filtre actif.
    /// </summary>
    internal static class FiltreExecutionSQLHelper
    {
        extension(IFiltreExecutionBase filtre)
        {
            public bool IsGroupe => filtre is IFiltreGroupeExecution;

            public bool IsActifEtNotAll => filtre is IFiltreExecution simple && simple.IsActifEtNotAll;

            public bool IsActifEtFiltreValide => filtre is IFiltreGroupeExecution groupe ? groupe.Liste.Any(x => x.IsActifEtFiltreValide) : filtre.IsActifEtNotAll;
        }

        /// <summary>
        /// Les formules champ de la clause : le select les écrit toutes, where et having celles que le mode de calcul y
        /// destine (ligne à ligne pour where, agrégées pour having).
        /// </summary>
        internal static List<FormuleChamp> ToList(this IEnumerable<FormuleChamp> formules, EnumTypeClause clause) => clause switch
        {
            EnumTypeClause.Where => formules.Where(x => x.ModeCalcul == EnumModeCalcul.SimpleCalcul).ToList(),
            EnumTypeClause.Having => formules.Where(x => x.ModeCalcul == EnumModeCalcul.Agrege).ToList(),
            _ => formules.ToList()
        };
    }

    /// <summary>
    /// Le SQL d'une formule, ou l'erreur qui dit pourquoi elle n'en a pas.
    /// </summary>
    internal sealed class RetourConversionFormule : RetourAvecErreur<string>
    {
        internal RetourConversionFormule(string sql) : base(sql) { }

        internal RetourConversionFormule(string messageErreur, string detailErreur) : base(messageErreur, detailErreur) { }
    }

    /// <summary>
    /// Les noms SQL d'un champ : l'ouverture de la fonction d'agrégation et l'alias de sa table dans la requête.
    /// </summary>
    internal static class ChampResolver
    {
        internal static string GetOuvertureAgregation(EnumAgregation agregation) => agregation switch
        {
            EnumAgregation.Moyenne => "AVG(",
            EnumAgregation.Maximum => "MAX(",
            EnumAgregation.Minimum => "MIN(",
            EnumAgregation.NombreDe or EnumAgregation.NbNoNulls => "COUNT(",
            EnumAgregation.NombreDeSansDoublon => "COUNT(DISTINCT ",
            EnumAgregation.SommeDistinct => "SUM(DISTINCT ",
            _ => "SUM("
        };

        internal static RetourAvecErreur<string> GetAliasTable(IChampSQL champ, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, EnumTypeExecution execution, ITableAliasProvider aliasProvider)
        {
            Table table = champ.Owner as Table ?? aliasProvider.TablesAliasSQL.Keys.FirstOrDefault(x => x.Champs.Contains(champ as ChampBase));
            if (table != null && aliasProvider.TablesAliasSQL.TryGetValue(table, out string alias))
            {
                return RetourAvecErreurHelper.Create(alias);
            }

            return new RetourAvecErreur<string>(Traduction.rs_ErreurLorsGenerationRequeteSQL, string.Format(Traduction.rs_FormuleIncompatibleSQL, champ.Nom));
        }
    }

    /// <summary>
    /// La traduction d'une formule en SQL : ses champs (par InterpreteurSQL), ses constantes, ses opérateurs et les fonctions
    /// que toutes les bases écrivent de même ; une autre formule n'a pas de SQL.
    /// </summary>
    internal static class FormulaClosureCache
    {
        /// <summary>
        /// Un texte entre les délimiteurs de texte de la connexion, le délimiteur doublé à l'intérieur.
        /// </summary>
        internal static string DelimiterTexte(ISyntaxeSQLOwner syntaxe, string texte)
        {
            string gauche = syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteG];
            string droite = syntaxe.ReadOnlySyntaxeSQL[EnumSyntaxeSQL.DelimTexteD];
            return gauche + (string.IsNullOrEmpty(droite) ? texte : texte?.Replace(droite, droite + droite)) + droite;
        }

        /// <param name="agregation">Agrégation posée autour de la formule (filtre having), ou null.</param>
        /// <param name="isTraductionFonctionSQLPossible">Les fonctions que la base doit traduire sont permises.</param>
        internal static RetourConversionFormule TraduireFormule(FormuleBase formule, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, int indentation, EnumAgregation? agregation, EnumTypeExecution execution, ITableAliasProvider aliasProvider, bool isTraductionFonctionSQLPossible = false)
        {
            if (formule == null || !formule.IsFormuleEntierementCompatibleSQL(execution, isTraductionFonctionSQLPossible))
            {
                return Incompatible(formule);
            }

            try
            {
                string sql = Convertir(formule, connexion, baseDeDonnee, execution, aliasProvider);
                return new RetourConversionFormule(agregation.HasValue && agregation.Value.IsAgreged() ? ChampResolver.GetOuvertureAgregation(agregation.Value) + sql + ")" : sql);
            }
            catch (NotSupportedException)
            {
                return Incompatible(formule);
            }
        }

        private static RetourConversionFormule Incompatible(FormuleBase formule) => new(Traduction.rs_ErreurLorsGenerationRequeteSQL, string.Format(Traduction.rs_FormuleIncompatibleSQL, formule?.Formule.ToString()));

        private static string Convertir(FormuleBase formule, IReadOnlyConnexion connexion, IReadOnlyBaseDeDonnee baseDeDonnee, EnumTypeExecution execution, ITableAliasProvider aliasProvider)
        {
            switch (formule)
            {
                case FormuleChamp formuleChamp:
                    // Un champ vaut sa colonne, celle de son champ source, ou sa propre formule calculée en SQL.
                    Champ champ = formuleChamp.Champ;
                    while (champ.Calcul != EnumCalcul.SQL && champ.ChampSource != null)
                    {
                        champ = champ.ChampSource;
                    }

                    if (champ.Calcul == EnumCalcul.SQL)
                    {
                        RetourAvecErreur<string> formuleSQL = InterpreteurSQL.GetChampSql(champ, EnumAgregation.Aucune, connexion, baseDeDonnee, false, execution, aliasProvider);
                        return formuleSQL.IsOperationReussie ? formuleSQL.Retour : throw new NotSupportedException();
                    }

                    var colonne = new StringBuilder();
                    InterpreteurSQL.AppendChampSource(champ, connexion, baseDeDonnee, colonne, execution, aliasProvider);
                    return colonne.Length > 0 ? colonne.ToString() : throw new NotSupportedException();
                case FormuleEntier entier:
                    return entier.Element.ToString(CultureInfo.InvariantCulture);
                case FormuleDecimal @decimal:
                    return @decimal.Element.ToString(CultureInfo.InvariantCulture);
                case FormuleString texte when formule.Formule == EnumFormule.Texte:
                    return DelimiterTexte(connexion, texte.Element);
            }

            List<string> p = Parametres(formule).Select(x => Convertir(x, connexion, baseDeDonnee, execution, aliasProvider)).ToList();
            switch (formule.Formule)
            {
                case EnumFormule.True:
                case EnumFormule.False:
                    return InterpreteurSQL.FormatValue(formule.Formule.ToString(), EnumChamp.Booleen, connexion);
                case EnumFormule.Null:
                case EnumFormule.NullString:
                case EnumFormule.NullDate:
                    return "NULL";
                case EnumFormule.Addition:
                case EnumFormule.Multiplication:
                    int[] signes = ((FormuleXParametre)formule).TableauSigne;
                    string positif = formule.Formule == EnumFormule.Addition ? " + " : " * ";
                    string negatif = formule.Formule == EnumFormule.Addition ? " - " : " / ";
                    return "(" + string.Concat(p.Select((x, i) => (i == 0 ? (signes?[0] < 0 && formule.Formule == EnumFormule.Addition ? "-" : string.Empty) : signes?[i] < 0 ? negatif : positif) + x)) + ")";
                case EnumFormule.Equals when p.Count > 2:
                    return p[0] + " IN (" + string.Join(", ", p.Skip(1)) + ")";
                case EnumFormule.Equals:
                    return "(" + p[0] + " = " + p[1] + ")";
                case EnumFormule.NotEquals:
                    return "(" + p[0] + " <> " + p[1] + ")";
                case EnumFormule.GreaterThan:
                    return "(" + p[0] + " > " + p[1] + ")";
                case EnumFormule.GreaterOrEqualsThan:
                    return "(" + p[0] + " >= " + p[1] + ")";
                case EnumFormule.LessThan:
                    return "(" + p[0] + " < " + p[1] + ")";
                case EnumFormule.LessOrEqualsThan:
                    return "(" + p[0] + " <= " + p[1] + ")";
                case EnumFormule.And:
                    return "(" + string.Join(" AND ", p) + ")";
                case EnumFormule.Or:
                    return "(" + string.Join(" OR ", p) + ")";
                case EnumFormule.Not:
                    return "(NOT " + p[0] + ")";
                case EnumFormule.Abs:
                    return "ABS(" + p[0] + ")";
                case EnumFormule.UpperCase:
                    return "UPPER(" + p[0] + ")";
                case EnumFormule.LowerCase:
                    return "LOWER(" + p[0] + ")";
                case EnumFormule.IfNullZero:
                    return "COALESCE(" + p[0] + ", 0)";
                case EnumFormule.IfZeroNull:
                    return "NULLIF(" + p[0] + ", 0)";
            }

            throw new NotSupportedException();
        }

        private static IEnumerable<FormuleBase> Parametres(FormuleBase formule) => formule switch
        {
            Formule1Parametre un => [un.Parametre1],
            Formule2Parametre deux => [deux.Parametre1, deux.Parametre2],
            FormuleXParametre x => x.Parametres,
            _ => []
        };
    }
}

namespace MyKernel.BI.Moteur
{
    internal static class InterpreteurSQLHelper
    {
        internal static bool IsNot<T>(this T valeur, params T[] valeurs) => !valeur.IsIn(valeurs);

        internal static T Oui<T>(this bool condition, T siVrai, T siFaux) => condition ? siVrai : siFaux;
    }
}
