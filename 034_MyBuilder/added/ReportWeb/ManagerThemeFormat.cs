using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// The predefined report formats that the format screens offer as themes, by name.
    /// </summary>
    internal static class ManagerThemeFormat
    {
        private static readonly string[] Couleurs =
        {
            ConstanteNomFormat.BLEU, ConstanteNomFormat.BLEU_CIEL, ConstanteNomFormat.BLEU_TURQUOISE, ConstanteNomFormat.GRIS, ConstanteNomFormat.MARRON,
            ConstanteNomFormat.NOIR, ConstanteNomFormat.ORANGE, ConstanteNomFormat.ROUGE, ConstanteNomFormat.VERT, ConstanteNomFormat.VIOLET
        };

        /// <summary>
        /// The product's own formats, or those of one colour each.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, FormatTableauCroise>> GetListeFormatReport(bool isCouleur) =>
            (isCouleur ? Couleurs : new[] { ConstanteNomFormat.TELBEZA, ConstanteNomFormat.STANDARD })
                .Select(nom => new KeyValuePair<string, FormatTableauCroise>(nom, FormatReports.GetFormatTableauCroise(nom)));
    }
}
