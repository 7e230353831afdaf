namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Les opérateurs des filtres : les modèles de texte de formule (OPERATOR_FORMULA_*, pour string.Format : champ, valeurs) et les noms d'opérateurs de l'ancien format (GRAY_OPERATOR_*, qui ne sont pas dans l'instantané : chacun vaut son nom).
    /// </summary>
    public static class LibreOfficeConstants
    {
        public const string GRAY_OPERATOR_BEGINS_WITH_1 = "GRAY_OPERATOR_BEGINS_WITH_1";
        public const string GRAY_OPERATOR_BEGINS_WITH_2 = "GRAY_OPERATOR_BEGINS_WITH_2";
        public const string GRAY_OPERATOR_BIGGER_OR_EQUAL_1 = "GRAY_OPERATOR_BIGGER_OR_EQUAL_1";
        public const string GRAY_OPERATOR_BIGGER_OR_EQUAL_2 = "GRAY_OPERATOR_BIGGER_OR_EQUAL_2";
        public const string GRAY_OPERATOR_BIGGER_OR_EQUAL_3 = "GRAY_OPERATOR_BIGGER_OR_EQUAL_3";
        public const string GRAY_OPERATOR_BIGGER_OR_EQUAL_4 = "GRAY_OPERATOR_BIGGER_OR_EQUAL_4";
        public const string GRAY_OPERATOR_BIGGER_OR_EQUAL_5 = "GRAY_OPERATOR_BIGGER_OR_EQUAL_5";
        public const string GRAY_OPERATOR_BIGGER_THAN_1 = "GRAY_OPERATOR_BIGGER_THAN_1";
        public const string GRAY_OPERATOR_BIGGER_THAN_2 = "GRAY_OPERATOR_BIGGER_THAN_2";
        public const string GRAY_OPERATOR_BIGGER_THAN_3 = "GRAY_OPERATOR_BIGGER_THAN_3";
        public const string GRAY_OPERATOR_BIGGER_THAN_4 = "GRAY_OPERATOR_BIGGER_THAN_4";
        public const string GRAY_OPERATOR_BIGGER_THAN_5 = "GRAY_OPERATOR_BIGGER_THAN_5";
        public const string GRAY_OPERATOR_CONTAINS_1 = "GRAY_OPERATOR_CONTAINS_1";
        public const string GRAY_OPERATOR_CONTAINS_2 = "GRAY_OPERATOR_CONTAINS_2";
        public const string GRAY_OPERATOR_DIFFERENT_FROM_1 = "GRAY_OPERATOR_DIFFERENT_FROM_1";
        public const string GRAY_OPERATOR_DIFFERENT_FROM_2 = "GRAY_OPERATOR_DIFFERENT_FROM_2";
        public const string GRAY_OPERATOR_DIFFERENT_FROM_3 = "GRAY_OPERATOR_DIFFERENT_FROM_3";
        public const string GRAY_OPERATOR_ENDS_WITH_1 = "GRAY_OPERATOR_ENDS_WITH_1";
        public const string GRAY_OPERATOR_ENDS_WITH_2 = "GRAY_OPERATOR_ENDS_WITH_2";
        public const string GRAY_OPERATOR_EQUAL_TO_1 = "GRAY_OPERATOR_EQUAL_TO_1";
        public const string GRAY_OPERATOR_EQUAL_TO_2 = "GRAY_OPERATOR_EQUAL_TO_2";
        public const string GRAY_OPERATOR_EQUAL_TO_3 = "GRAY_OPERATOR_EQUAL_TO_3";
        public const string GRAY_OPERATOR_EQUAL_TO_4 = "GRAY_OPERATOR_EQUAL_TO_4";
        public const string GRAY_OPERATOR_EQUAL_TO_5 = "GRAY_OPERATOR_EQUAL_TO_5";
        public const string GRAY_OPERATOR_INCLUDE_BETWEEN_1 = "GRAY_OPERATOR_INCLUDE_BETWEEN_1";
        public const string GRAY_OPERATOR_INCLUDE_BETWEEN_2 = "GRAY_OPERATOR_INCLUDE_BETWEEN_2";
        public const string GRAY_OPERATOR_NOT_BEGINS_WITH_1 = "GRAY_OPERATOR_NOT_BEGINS_WITH_1";
        public const string GRAY_OPERATOR_NOT_BEGINS_WITH_2 = "GRAY_OPERATOR_NOT_BEGINS_WITH_2";
        public const string GRAY_OPERATOR_NOT_CONTAINS_1 = "GRAY_OPERATOR_NOT_CONTAINS_1";
        public const string GRAY_OPERATOR_NOT_CONTAINS_2 = "GRAY_OPERATOR_NOT_CONTAINS_2";
        public const string GRAY_OPERATOR_NOT_ENDS_WITH_1 = "GRAY_OPERATOR_NOT_ENDS_WITH_1";
        public const string GRAY_OPERATOR_NOT_ENDS_WITH_2 = "GRAY_OPERATOR_NOT_ENDS_WITH_2";
        public const string GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_1 = "GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_1";
        public const string GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_2 = "GRAY_OPERATOR_NOT_INCLUDE_BETWEEN_2";
        public const string GRAY_OPERATOR_SMALLER_OR_EQUAL_1 = "GRAY_OPERATOR_SMALLER_OR_EQUAL_1";
        public const string GRAY_OPERATOR_SMALLER_OR_EQUAL_2 = "GRAY_OPERATOR_SMALLER_OR_EQUAL_2";
        public const string GRAY_OPERATOR_SMALLER_OR_EQUAL_3 = "GRAY_OPERATOR_SMALLER_OR_EQUAL_3";
        public const string GRAY_OPERATOR_SMALLER_OR_EQUAL_4 = "GRAY_OPERATOR_SMALLER_OR_EQUAL_4";
        public const string GRAY_OPERATOR_SMALLER_OR_EQUAL_5 = "GRAY_OPERATOR_SMALLER_OR_EQUAL_5";
        public const string GRAY_OPERATOR_SMALLER_THAN_1 = "GRAY_OPERATOR_SMALLER_THAN_1";
        public const string GRAY_OPERATOR_SMALLER_THAN_2 = "GRAY_OPERATOR_SMALLER_THAN_2";
        public const string GRAY_OPERATOR_SMALLER_THAN_3 = "GRAY_OPERATOR_SMALLER_THAN_3";
        public const string GRAY_OPERATOR_SMALLER_THAN_4 = "GRAY_OPERATOR_SMALLER_THAN_4";
        public const string GRAY_OPERATOR_SMALLER_THAN_5 = "GRAY_OPERATOR_SMALLER_THAN_5";
        public const string OPERATOR_FORMULA_BEGINS_WITH = "({0};{1})";
        public const string OPERATOR_FORMULA_BETWEEN = "({0};{1};{2})";
        public const string OPERATOR_FORMULA_CONTAINS = "({0})";
        public const string OPERATOR_FORMULA_DIFFERENT = "{0} <> {1}";
        public const string OPERATOR_FORMULA_EQUAL = "{0} = {1}";
        public const string OPERATOR_FORMULA_GREATER_OR_EQUAL = "{0} >= {1}";
        public const string OPERATOR_FORMULA_GREATER_THAN = "{0} > {1}";
        public const string OPERATOR_FORMULA_LESS_OR_EQUAL = "{0} <= {1}";
        public const string OPERATOR_FORMULA_LESS_THAN = "{0} < {1}";
        public const string OPERATOR_FORMULA_NOT_END = ")";
        public const string OPERATOR_FORMULA_NOT_STRONG = "(";
        public const string VAR_DATE = "VAR_DATE";
        public const string VAR_DAY = "VAR_DAY";
        public const string VAR_DRIVE_LINK = "VAR_DRIVE_LINK";
        public const string VAR_DRIVE_LINK_PATH = "VAR_DRIVE_LINK_PATH";
        public const string VAR_ELEMENT_NAME = "VAR_ELEMENT_NAME";
        public const string VAR_ERRORS = "VAR_ERRORS";
        public const string VAR_FILE_NAME = "VAR_FILE_NAME";
        public const string VAR_FIRST_NAME = "VAR_FIRST_NAME";
        public const string VAR_LAST_NAME = "VAR_LAST_NAME";
        public const string VAR_LINK_CENTER_BE = "VAR_LINK_CENTER_BE";
        public const string VAR_LOGS = "VAR_LOGS";
        public const string VAR_MONTH = "VAR_MONTH";
        public const string VAR_TIME = "VAR_TIME";
        public const string VAR_USER = "VAR_USER";
        public const string VAR_VERSION_CENTER_BE = "VAR_VERSION_CENTER_BE";
        public const string VAR_WEEK = "VAR_WEEK";
        public const string VAR_WEEK_OF_THE_MONTH = "VAR_WEEK_OF_THE_MONTH";
        public const string VAR_WEEK_WW = "VAR_WEEK_WW";
        public const string VAR_YEAR = "VAR_YEAR";
    }
}
