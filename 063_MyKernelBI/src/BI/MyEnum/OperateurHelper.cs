/*
 * Converts EnumOperateur filter operators between their forms: display labels, values parsed from
 * external operator strings, and formula text. It also supplies classification and pairing
 * helpers. GetLibelle gives a symbol or a translated label, and ConvertirOperateurGray parses an
 * incoming operator string into the enum. GetFormatFormule, with FoNot, assembles the localized
 * formula fragment for an operator. The IsOperateur predicates tell how many comparison values an
 * operator takes, while OperateurPositif and GetOperateurOpposer map operators onto positive or
 * mirrored partners and return unlisted ones unchanged.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.Execution.Formule.Helper;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.BI.MyEnum;

public static class OperateurHelper
{
    /// <summary>
    /// isSymbole only affects the six comparison operators; the text operators always return their
    /// translated label. In symbol mode, EgalA yields "=" only when isAfficherSymboleEgal is true
    /// and an empty string otherwise. Unlisted values throw InterneException.
    /// </summary>
    public static string GetLibelle(this EnumOperateur operateur, bool isSymbole, bool isAfficherSymboleEgal)
    {
        return operateur switch
            {
                EnumOperateur.EgalA => isSymbole
                    ? isAfficherSymboleEgal ? "=" : string.Empty
                    : Traduction.rs_EgalAAccent,
                EnumOperateur.DifferentDe => isSymbole ? "<>" : Traduction.rs_DifferentDe,
                EnumOperateur.SuperieurStrictA => isSymbole ? ">" : Traduction.rs_SuperieurA,
                EnumOperateur.SuperieurEgalA => isSymbole ? ">=" : Traduction.rs_SuperieurEgalA,
                EnumOperateur.InferieurStrictA => isSymbole ? "<" : Traduction.rs_InferieurA,
                EnumOperateur.InferieurEgalA => isSymbole ? "<=" : Traduction.rs_InferieurEgalA,
                EnumOperateur.ComprisEntre => Traduction.rs_ComprisEntre,
                EnumOperateur.NonComprisEntre => Traduction.rs_NonComprisEntre,
                EnumOperateur.CommencePar => Traduction.rs_CommencePar,
                EnumOperateur.NeCommencePasPar => Traduction.rs_NeCommencePasPar,
                EnumOperateur.Contient => Traduction.rs_Contient,
                EnumOperateur.NeContientPas => Traduction.rs_NeContientPas,
                EnumOperateur.FinitPar => Traduction.rs_FinitPar,
                EnumOperateur.NeFinitPasPar => Traduction.rs_NeFinitPasPar,
                EnumOperateur.EstRenseigne => Traduction.rs_EstRenseigne,
                EnumOperateur.NEstPasRenseigne => Traduction.rs_NEstPasRenseigne,
                _ => throw new InterneException("Cas non pris en compte"),
            };
    }

    /// <summary>
    /// Parses an operator string into EnumOperateur. It branches on the length, then on one
    /// character at a fixed index, and only then compares the whole string with a
    /// LibreOfficeConstants value, so the character test only narrows which constant is compared.
    /// Several constants of different lengths map to the same operator. A null string, an unknown
    /// length, or a string that fails every full comparison reaches the final InterneException.
    /// </summary>
    public static EnumOperateur ConvertirOperateurGray(string? delphi)
    {
        // delphi?.Length is null for a null input and matches no case; inside every case delphi is
        // therefore non-null.
        switch (delphi?.Length)
        {
            // Length 13 discriminates on delphi[3], the fourth character: a string of this length
            // whose fourth character is 'i' is compared only with GRAY_OPERATOR_DIFFERENT_FROM_1.
            case 13:
                switch (delphi[3])
                {
                    case 'i' when delphi == LibreOfficeConstants.GRAY_OPERATOR_DIFFERENT_FROM_1:
                        return EnumOperateur.DifferentDe;
                    case 'o' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BEGINS_WITH_1:
                        return EnumOperateur.CommencePar;
                    case 'S' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_THAN_1:
                        return EnumOperateur.SuperieurStrictA;
                    case 'I' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_THAN_1:
                        return EnumOperateur.InferieurStrictA;
                }
                // A string whose length and character match but whose full text differs breaks out
                // here and ends in the exception, not in a default operator.
                break;

            // Length 14 also tests the fourth character; DifferentDe, CommencePar, ComprisEntre
            // and the two non-strict comparisons each have a spelling of this length.
            case 14:
                switch (delphi[3])
                {
                    case 'D' when delphi == LibreOfficeConstants.GRAY_OPERATOR_DIFFERENT_FROM_2:
                        return EnumOperateur.DifferentDe;
                    case 'o' when delphi == LibreOfficeConstants.GRAY_OPERATOR_INCLUDE_BETWEEN_1:
                        return EnumOperateur.ComprisEntre;
                    case 'C' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BEGINS_WITH_2:
                        return EnumOperateur.CommencePar;
                    case 'p' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_OR_EQUAL_1:
                        return EnumOperateur.SuperieurEgalA;
                    case 'f' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_OR_EQUAL_1:
                        return EnumOperateur.InferieurEgalA;
                }
                break;

            // The tested index differs per length (2, 3, 4 or 5), so a new constant must go under
            // its own length, keyed on the character it has at that length's index.
            case 10:
                switch (delphi[2])
                {
                    case 'i' when delphi == LibreOfficeConstants.GRAY_OPERATOR_DIFFERENT_FROM_3:
                        return EnumOperateur.DifferentDe;
                    case 'C' when delphi == LibreOfficeConstants.GRAY_OPERATOR_CONTAINS_1:
                        return EnumOperateur.Contient;
                    case 'F' when delphi == LibreOfficeConstants.GRAY_OPERATOR_ENDS_WITH_1:
                        return EnumOperateur.FinitPar;
                    case 'u' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_THAN_2:
                        return EnumOperateur.SuperieurStrictA;
                    case 'n' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_THAN_2:
                        return EnumOperateur.InferieurStrictA;
                }
                break;

            case 15:
                switch (delphi[4])
                {
                    case 'o' when delphi == LibreOfficeConstants.GRAY_OPERATOR_INCLUDE_BETWEEN_2:
                        return EnumOperateur.ComprisEntre;
                    case 'C' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_CONTAINS_1:
                        return EnumOperateur.NeContientPas;
                    case 'F' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_ENDS_WITH_1:
                        return EnumOperateur.NeFinitPasPar;
                    case 'p' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_OR_EQUAL_2:
                        return EnumOperateur.SuperieurEgalA;
                    case 'f' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_OR_EQUAL_2:
                        return EnumOperateur.InferieurEgalA;
                }
                break;

            case 18:
                switch (delphi[2])
                {
                    case 'a' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_1:
                        return EnumOperateur.NonComprisEntre;
                    case 'N' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_BEGINS_WITH_1:
                        return EnumOperateur.NeCommencePasPar;
                    case 'S' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_OR_EQUAL_3:
                        return EnumOperateur.SuperieurEgalA;
                    case 'I' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_OR_EQUAL_3:
                        return EnumOperateur.InferieurEgalA;
                }
                break;

            case 11:
                switch (delphi[3])
                {
                    case 'C' when delphi == LibreOfficeConstants.GRAY_OPERATOR_CONTAINS_2:
                        return EnumOperateur.Contient;
                    case 'F' when delphi == LibreOfficeConstants.GRAY_OPERATOR_ENDS_WITH_2:
                        return EnumOperateur.FinitPar;
                    case 'n' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_THAN_3:
                        return EnumOperateur.InferieurStrictA;
                    case 'u' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_THAN_3:
                        return EnumOperateur.SuperieurStrictA;
                }
                break;

            case 16:
                switch (delphi[5])
                {
                    case 'C' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_CONTAINS_2:
                        return EnumOperateur.NeContientPas;
                    case 'F' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_ENDS_WITH_2:
                        return EnumOperateur.NeFinitPasPar;
                    case 'f' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_OR_EQUAL_4:
                        return EnumOperateur.InferieurEgalA;
                    case 'p' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_OR_EQUAL_4:
                        return EnumOperateur.SuperieurEgalA;
                }
                break;

            case 19:
                switch (delphi[3])
                {
                    case 'I' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_OR_EQUAL_5:
                        return EnumOperateur.InferieurEgalA;
                    case 'N' when delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_BEGINS_WITH_2:
                        return EnumOperateur.NeCommencePasPar;
                    case 'S' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_OR_EQUAL_5:
                        return EnumOperateur.SuperieurEgalA;
                }
                break;

            // Two labels here lead to each strict comparison; the full comparison in each guard
            // keeps the spellings apart.
            case 12:
                switch (delphi[3])
                {
                    case 'I' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_THAN_4:
                        return EnumOperateur.InferieurStrictA;
                    case 'S' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_THAN_4:
                        return EnumOperateur.SuperieurStrictA;
                    case 'n' when delphi == LibreOfficeConstants.GRAY_OPERATOR_SMALLER_THAN_5:
                        return EnumOperateur.InferieurStrictA;
                    case 'u' when delphi == LibreOfficeConstants.GRAY_OPERATOR_BIGGER_THAN_5:
                        return EnumOperateur.SuperieurStrictA;
                }
                break;

            // Length 7 holds two equality spellings, told apart by the third character.
            case 7:
                switch (delphi[2])
                {
                    case 'E' when delphi == LibreOfficeConstants.GRAY_OPERATOR_EQUAL_TO_1:
                        return EnumOperateur.EgalA;
                    case 'a' when delphi == LibreOfficeConstants.GRAY_OPERATOR_EQUAL_TO_2:
                        return EnumOperateur.EgalA;
                }
                break;

            // Lengths 17, 5, 6 and 8 each have a single constant, so no character test precedes
            // the comparison.
            case 17:
                if (delphi == LibreOfficeConstants.GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_2)
                {
                    return EnumOperateur.NonComprisEntre;
                }
                break;

            case 5:
                if (delphi == LibreOfficeConstants.GRAY_OPERATOR_EQUAL_TO_3)
                {
                    return EnumOperateur.EgalA;
                }
                break;

            case 6:
                if (delphi == LibreOfficeConstants.GRAY_OPERATOR_EQUAL_TO_4)
                {
                    return EnumOperateur.EgalA;
                }
                break;

            case 8:
                if (delphi == LibreOfficeConstants.GRAY_OPERATOR_EQUAL_TO_5)
                {
                    return EnumOperateur.EgalA;
                }
                break;
        }

        // Reached for every unrecognised input, including null.
        throw new InterneException("Cas non pris en compte");
    }

    /// <summary>
    /// Builds the formula fragment for an operator. The four ordering comparisons return a fixed
    /// constant. Text and range operators join the localized function name from
    /// FormuleBIHelper.GetNomFormule to a suffix constant. OPERATOR_FORMULA_BEGINS_WITH is the
    /// suffix for all starts, ends and contains forms and for the multi-value equality forms.
    /// langue only changes the function names. Operators without a case throw InterneException.
    /// </summary>
    public static string GetFormatFormule(this EnumOperateur operateur, int nbParametres, EnumLangue langue)
    {
        switch (operateur)
        {
            case EnumOperateur.SuperieurEgalA:
                return LibreOfficeConstants.OPERATOR_FORMULA_GREATER_OR_EQUAL;
            case EnumOperateur.SuperieurStrictA:
                return LibreOfficeConstants.OPERATOR_FORMULA_GREATER_THAN;
            case EnumOperateur.InferieurEgalA:
                return LibreOfficeConstants.OPERATOR_FORMULA_LESS_OR_EQUAL;
            case EnumOperateur.InferieurStrictA:
                return LibreOfficeConstants.OPERATOR_FORMULA_LESS_THAN;
            // Both range operators share OPERATOR_FORMULA_BETWEEN; only the function name, Between
            // or NotBetween, tells them apart.
            case EnumOperateur.ComprisEntre:
                return FormuleBIHelper.GetNomFormule(EnumFormule.Between, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BETWEEN;
            case EnumOperateur.NonComprisEntre:
                return FormuleBIHelper.GetNomFormule(EnumFormule.NotBetween, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BETWEEN;
            case EnumOperateur.CommencePar:
                return FormuleBIHelper.GetNomFormule(EnumFormule.BeginsWith, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            case EnumOperateur.NeCommencePasPar:
                return FormuleBIHelper.GetNomFormule(EnumFormule.NotBeginsWith, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            case EnumOperateur.FinitPar:
                return FormuleBIHelper.GetNomFormule(EnumFormule.EndsWith, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            case EnumOperateur.NeFinitPasPar:
                return FormuleBIHelper.GetNomFormule(EnumFormule.NotEndsWith, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            case EnumOperateur.Contient:
                return FormuleBIHelper.GetNomFormule(EnumFormule.Contains, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            case EnumOperateur.NeContientPas:
                return FormuleBIHelper.GetNomFormule(EnumFormule.NotContains, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_BEGINS_WITH;
            // With more than one parameter, equality switches to the function form: nbParametres 2
            // gives the Equals name plus the shared suffix, while 1 or 0 gives
            // OPERATOR_FORMULA_EQUAL. DifferentDe follows the same rule with NotEquals.
            case EnumOperateur.EgalA:
                return nbParametres > 1
                    ? FormuleBIHelper.GetNomFormule(EnumFormule.Equals, langue) + LibreOfficeConstants
                        .OPERATOR_FORMULA_BEGINS_WITH
                    : LibreOfficeConstants.OPERATOR_FORMULA_EQUAL;
            case EnumOperateur.DifferentDe:
                return nbParametres > 1
                    ? FormuleBIHelper.GetNomFormule(EnumFormule.NotEquals, langue) + LibreOfficeConstants
                        .OPERATOR_FORMULA_BEGINS_WITH
                    : LibreOfficeConstants.OPERATOR_FORMULA_DIFFERENT;
            // EstRenseigne has no function of its own: it is the IsNull fragment wrapped by FoNot,
            // while NEstPasRenseigne is that same fragment bare.
            case EnumOperateur.EstRenseigne:
                return FoNot(FormuleBIHelper.GetNomFormule(EnumFormule.IsNull, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_CONTAINS, langue);
            case EnumOperateur.NEstPasRenseigne:
                return FormuleBIHelper.GetNomFormule(EnumFormule.IsNull, langue) + LibreOfficeConstants
                    .OPERATOR_FORMULA_CONTAINS;
        }

        throw new InterneException(Traduction.rs_CasNonPrevu);
    }

    /// <summary>
    /// Wraps a fragment as the localized Not function name, OPERATOR_FORMULA_NOT_STRONG, the
    /// fragment, then OPERATOR_FORMULA_NOT_END.
    /// </summary>
    private static string FoNot(string valeur, EnumLangue langue)
    {
        return FormuleBIHelper.GetNomFormule(EnumFormule.Not, langue) + LibreOfficeConstants.OPERATOR_FORMULA_NOT_STRONG +
               valeur + LibreOfficeConstants.OPERATOR_FORMULA_NOT_END;
    }

    /// <summary>
    /// True for the ordering comparisons and for the starts, ends and contains operators. It is
    /// also true for both range operators, which IsOperateur2Valeurs reports too, so the two tests
    /// overlap. EgalA and DifferentDe belong to none of the three value-count sets.
    /// </summary>
    public static bool IsOperateur1Valeur(this EnumOperateur operateur)
    {
        return operateur.IsIn(EnumOperateur.SuperieurStrictA,
            EnumOperateur.SuperieurEgalA,
            EnumOperateur.InferieurStrictA,
            EnumOperateur.InferieurEgalA,
            EnumOperateur.ComprisEntre,
            EnumOperateur.NonComprisEntre,
            EnumOperateur.CommencePar,
            EnumOperateur.NeCommencePasPar,
            EnumOperateur.Contient,
            EnumOperateur.NeContientPas,
            EnumOperateur.FinitPar,
            EnumOperateur.NeFinitPasPar);
    }

    /// <summary>
    /// Only the two range operators need a second value.
    /// </summary>
    public static bool IsOperateur2Valeurs(this EnumOperateur operateur)
    {
        return operateur.IsIn(EnumOperateur.ComprisEntre, EnumOperateur.NonComprisEntre);
    }

    /// <summary>
    /// The two presence tests take no comparison value.
    /// </summary>
    public static bool IsOperateurSansValeur(this EnumOperateur operateur)
    {
        return operateur.IsIn(EnumOperateur.EstRenseigne,
            EnumOperateur.NEstPasRenseigne);
    }

    /// <summary>
    ///     Du fait que l'on doit regrouper différemment les valeurs quand l'opérateur est différent, on est obligé de faire
    ///     les regroupements sur base des opérateurs "positifs". Ainsi, on crée deux groupes. Le premier contenant toutes les
    ///     valeurs pour lesquelles l'opérateur est positif, le second contient toutes les valeurs où est contre valeurs pour
    ///     lesquelles l'opérateur au contraire est différent
    /// </summary>
    public static EnumOperateur OperateurPositif(this EnumOperateur operateur)
    {
        // Each negative operator maps to its positive partner and each positive one to itself; the
        // four ordering comparisons fall to default and come back unchanged.
        switch (operateur)
        {
            case EnumOperateur.EgalA:
            case EnumOperateur.DifferentDe:
                return EnumOperateur.EgalA;
            case EnumOperateur.ComprisEntre:
            case EnumOperateur.NonComprisEntre:
                return EnumOperateur.ComprisEntre;
            case EnumOperateur.CommencePar:
            case EnumOperateur.NeCommencePasPar:
                return EnumOperateur.CommencePar;
            case EnumOperateur.Contient:
            case EnumOperateur.NeContientPas:
                return EnumOperateur.Contient;
            case EnumOperateur.FinitPar:
            case EnumOperateur.NeFinitPasPar:
                return EnumOperateur.FinitPar;
            case EnumOperateur.EstRenseigne:
            case EnumOperateur.NEstPasRenseigne:
                return EnumOperateur.EstRenseigne;
            default:
                return operateur;
        }
    }

    /// <summary>
    /// Mirrors the direction of the ordering comparisons, giving the operator that holds with the
    /// operands swapped (a &gt; b is b &lt; a). It is not a negation: SuperieurStrictA gives
    /// InferieurStrictA rather than InferieurEgalA. Every other operator, including EgalA and
    /// DifferentDe, is returned as given.
    /// </summary>
    public static EnumOperateur GetOperateurOpposer(this EnumOperateur operateur)
    {
        switch (operateur)
        {
            case EnumOperateur.SuperieurStrictA:
                return EnumOperateur.InferieurStrictA;
            case EnumOperateur.InferieurStrictA:
                return EnumOperateur.SuperieurStrictA;
            case EnumOperateur.SuperieurEgalA:
                return EnumOperateur.InferieurEgalA;
            case EnumOperateur.InferieurEgalA:
                return EnumOperateur.SuperieurEgalA;
        }

        return operateur;
    }
}
