/*
 * Builds one delimited text line from a record. Each field type in the given order is paired with
 * the record value at the same index. The value is then formatted by its type, using number and
 * date formats taken from the regional option, and the results are joined with the CSV delimiter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;

namespace MyKernel.Engine.Moteur
{
    /// <summary>
    /// Classe d'écriture d'enregistrement.
    /// </summary>
    public static class EcritureEnregistrement
    {
        /// <summary>
        /// Permet d'écrire un enregistrement.
        /// </summary>
        /// <param name="enregistrement">Enregistrement.</param>
        /// <param name="champs">Champs.</param>
        /// <param name="optionRegionale">Option régionale.</param>
        /// <param name="delimiteurTexte">Délimiteur texte.</param>
        /// <param name="delimiteurCsv">Délimiteur csv.</param>
        /// <returns>Ligne de fichier.</returns>
        public static string EcrireEnregistrement(Enregistrement enregistrement, IEnumerable<EnumChamp> champs, OptionRegionale optionRegionale, string delimiteurTexte, string delimiteurCsv)
        {
            StringBuilder sb = new StringBuilder();

            var numberFormat = OptionRegionaleHelper.GetNumberFormatInfo(optionRegionale);
            var dateTimeFormat = OptionRegionaleHelper.GetDateTimeFormatInfo(optionRegionale);

            // With the system regional option, text is always wrapped in double quotes and the
            // given text delimiter is ignored.
            string delimiteurTexteATile = optionRegionale.IsOptionSystem ? "\"" : delimiteurTexte;

            foreach (IMyIndex<EnumChamp> champ in champs.EnumererAvecIndex())
            {
                // The delimiter goes before every field except the first, so three fields give
                // "a;b;c" with no trailing delimiter.
                if (champ.Index != 0)
                {
                    sb.Append(delimiteurCsv);
                }

                // A null value leaves an empty cell that is still separated by delimiters, so
                // column positions stay aligned.
                if (enregistrement[champ.Index] == null)
                {
                    sb.Append(string.Empty);
                    continue;
                }

                switch (champ.Element)
                {
                    case EnumChamp.Texte:
                        sb.Append(delimiteurTexteATile + enregistrement[champ.Index] + delimiteurTexteATile);
                        break;
                    case EnumChamp.Decimal:
                        // These casts assume the stored value matches the declared field type; a
                        // mismatch throws InvalidCastException.
                        sb.Append(((decimal)enregistrement[champ.Index]).ToString(numberFormat));
                        break;
                    case EnumChamp.Entier:
                        sb.Append(((int)enregistrement[champ.Index]).ToString(numberFormat));
                        break;
                    case EnumChamp.Date:
                        // Date fields keep only the short date pattern, so the time part is
                        // dropped.
                        sb.Append(((DateTime)enregistrement[champ.Index]).ToString(dateTimeFormat?.ShortDatePattern));
                        break;
                    case EnumChamp.DateHeure:
                        sb.Append(((DateTime)enregistrement[champ.Index]).ToString(dateTimeFormat));
                        break;
                    // Booléen -> false ou true
                    default:
                        // Any other field type is appended through the value's own ToString,
                        // without the regional formats.
                        sb.Append(enregistrement[champ.Index]);
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
