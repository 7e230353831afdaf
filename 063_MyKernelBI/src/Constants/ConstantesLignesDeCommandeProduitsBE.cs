/*
 * Groups the command-line tokens as const strings in nested empty structs: the command and its URL
 * option, builder options, page options and project connection options. GetAliases builds two
 * alternative spellings of a per-product option, both prefixed by PRODUIT_OPTION.
 */
using MyCore.FW.Helper;
using System.Collections.Generic;
namespace MyKernel.BI.Constants
{

    public readonly struct ConstantesLignesDeCommandeProduitsBE
    {

        public readonly struct Commandes
        {
            public const string OPEN_COMMAND = "open";
            public const string URL_OPTION = "--url";
        }

        public readonly struct OptionsBuilder
        {
            public const string ID_COMMENT_OPTION = "--comment";
            public const string ADD_GRAPH_OPTION = "--add-graph";
            public const string WORKBOOK_OPTION = "--workbook";
            public const string ITEMS_OPTION = "--items";
            public const string FILE_OPTION = "--file";
        }

        public readonly struct OptionsPage
        {
            public const string DASHBOARD_OPTION = "--dashboard";
            public const string REPORT_OPTION = "--report";
            public const string ONGLET_OPTION = "--tab";
        }

        public readonly struct OptionsProjet
        {
            public const string PRODUIT_KEYWORD = "product";

            /// <summary>
            /// This interpolated string has no holes, so it is still a compile-time constant equal
            /// to "--products".
            /// </summary>
            public const string PRODUIT_OPTION = $"--products";
            public const string SERVER_OPTION = "--server";
            public const string PORT_OPTION = "--port";
            public const string IS_SSL_OPTION = "--isSsl";
            public const string ACCOUNT_OPTION = "--account";
            public const string VERSION_OPTION = "--version";
            public const string PROJECT_OPTION = "--project";
            public const string LOGIN_OPTION = "--login";
        }

        /// <summary>
        /// For nomOption "port" the first alias is "--products-PORT". The second is "--products-"
        /// followed by whatever StringHelper.SetFirstCharToUpper returns for "port". A null
        /// nomOption throws on ToUpperInvariant.
        /// </summary>
        public static List<string> GetAliases(string nomOption)
        {
            return [$"{OptionsProjet.PRODUIT_OPTION}-{nomOption.ToUpperInvariant()}",
                    $"{OptionsProjet.PRODUIT_OPTION}-{StringHelper.SetFirstCharToUpper(nomOption)}"];
        }
    }
}
