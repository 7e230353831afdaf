/*
 * Merges a general format with a report-specific one into a new Format. The merge function is
 * handed to MemoiserAvecValeurs, which returns both the function Fusionner calls and the getter
 * behind GetMergedFormats. Keys are compared by the formats' own Equals and by the advanced flag,
 * so equal inputs are recognized as the same key.
 */
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyTableur.FW.FW.Interface;
using System;
using System.Collections.Generic;

namespace MyBuilder.Engine.Moteur.Helper
{
    public sealed class FusionneurFormat
    {
        readonly Func<FormatMergeKey, Format> _fusionner;
        readonly Func<IEnumerable<Format>> _getResults;
        public FusionneurFormat()
        {
            (_fusionner, _getResults) = MemoiseurHelper.MemoiserAvecValeurs<FormatMergeKey, Format>(x =>
            {
                // A new Format is built each time the function runs, and neither input is
                // modified.
                var result = new Format();
                // The identifier is the general identifier followed by the specific one, or only
                // the specific one when there is no general format.
                if (x.FormatGeneral != null)
                    result.IdentifiantPourExecution = x.FormatGeneral.IdentifiantPourExecution;
                // FormatSpecifique is dereferenced without a check here and on every property
                // below, so callers must pass a non-null specific format.
                result.IdentifiantPourExecution += x.FormatSpecifique.IdentifiantPourExecution;
                // Colours and the italic, underline and bold flags take the specific value
                // whenever it is non-null, whatever the advanced flag. Otherwise they fall back to
                // the general value.
                if (x.FormatSpecifique.BackColor != null)
                    result.BackColor = x.FormatSpecifique.BackColor;
                else if (x.FormatGeneral != null)
                    result.BackColor = x.FormatGeneral.BackColor;
                if (x.FormatSpecifique.ForeColor != null)
                    result.ForeColor = x.FormatSpecifique.ForeColor;
                else if (x.FormatGeneral != null)
                    result.ForeColor = x.FormatGeneral.ForeColor;
                if (x.FormatSpecifique.IsItalic != null)
                    result.IsItalic = x.FormatSpecifique.IsItalic;
                else if (x.FormatGeneral != null)
                    result.IsItalic = x.FormatGeneral.IsItalic;
                if (x.FormatSpecifique.IsSouligne != null)
                    result.IsSouligne = x.FormatSpecifique.IsSouligne;
                else if (x.FormatGeneral != null)
                    result.IsSouligne = x.FormatGeneral.IsSouligne;
                if (x.FormatSpecifique.IsGras != null)
                    result.IsGras = x.FormatSpecifique.IsGras;
                else if (x.FormatGeneral != null)
                    result.IsGras = x.FormatGeneral.IsGras;
                // Font name, size, borders and the later properties take the specific value only
                // when IsFormatAvanced is true. Example: specific Size 12, general Size 10, flag
                // false gives 10. An empty font name also falls back to the general one.
                if (!string.IsNullOrEmpty(x.FormatSpecifique.FontName) && x.IsFormatAvanced)
                    result.FontName = x.FormatSpecifique.FontName;
                else if (x.FormatGeneral != null)
                    result.FontName = x.FormatGeneral.FontName;
                // When there is no general format and the specific value is not taken, the
                // property keeps the default of a new Format.
                if (x.FormatSpecifique.Size != null && x.IsFormatAvanced)
                    result.Size = x.FormatSpecifique.Size;
                else if (x.FormatGeneral != null)
                    result.Size = x.FormatGeneral.Size;


                if (x.FormatSpecifique.BordH != null && x.IsFormatAvanced)
                    result.BordH = x.FormatSpecifique.BordH;
                else if (x.FormatGeneral != null)
                    result.BordH = x.FormatGeneral.BordH;
                if (x.FormatSpecifique.BordB != null && x.IsFormatAvanced)
                    result.BordB = x.FormatSpecifique.BordB;
                else if (x.FormatGeneral != null)
                    result.BordB = x.FormatGeneral.BordB;
                if (x.FormatSpecifique.BordG != null && x.IsFormatAvanced)
                    result.BordG = x.FormatSpecifique.BordG;
                else if (x.FormatGeneral != null)
                    result.BordG = x.FormatGeneral.BordG;
                if (x.FormatSpecifique.BordD != null && x.IsFormatAvanced)
                    result.BordD = x.FormatSpecifique.BordD;
                else if (x.FormatGeneral != null)
                    result.BordD = x.FormatGeneral.BordD;
                if (x.FormatSpecifique.BordIV != null && x.IsFormatAvanced)
                    result.BordIV = x.FormatSpecifique.BordIV;
                else if (x.FormatGeneral != null)
                    result.BordIV = x.FormatGeneral.BordIV;
                if (x.FormatSpecifique.BordIH != null && x.IsFormatAvanced)
                    result.BordIH = x.FormatSpecifique.BordIH;
                else if (x.FormatGeneral != null)
                    result.BordIH = x.FormatGeneral.BordIH;
                if (x.FormatSpecifique.BorderColor != null && x.IsFormatAvanced)
                    result.BorderColor = x.FormatSpecifique.BorderColor;
                else if (x.FormatGeneral != null)
                    result.BorderColor = x.FormatGeneral.BorderColor;


                // The total, positive and negative colours follow the same advanced-only rule as
                // the borders.
                if (x.FormatSpecifique.TotalColor != null && x.IsFormatAvanced)
                    result.TotalColor = x.FormatSpecifique.TotalColor;
                else if (x.FormatGeneral != null)
                    result.TotalColor = x.FormatGeneral.TotalColor;
                if (x.FormatSpecifique.PositiveColor != null && x.IsFormatAvanced)
                    result.PositiveColor = x.FormatSpecifique.PositiveColor;
                else if (x.FormatGeneral != null)
                    result.PositiveColor = x.FormatGeneral.PositiveColor;
                if (x.FormatSpecifique.NegativeColor != null && x.IsFormatAvanced)
                    result.NegativeColor = x.FormatSpecifique.NegativeColor;
                else if (x.FormatGeneral != null)
                    result.NegativeColor = x.FormatGeneral.NegativeColor;
                if (x.FormatSpecifique.RenvoiL != null && x.IsFormatAvanced)
                    result.RenvoiL = x.FormatSpecifique.RenvoiL;
                else if (x.FormatGeneral != null)
                    result.RenvoiL = x.FormatGeneral.RenvoiL;
                if (x.FormatSpecifique.Degre != null && x.IsFormatAvanced)
                    result.Degre = x.FormatSpecifique.Degre;
                else if (x.FormatGeneral != null)
                    result.Degre = x.FormatGeneral.Degre;
                if (x.FormatSpecifique.Horz != null && x.IsFormatAvanced)
                    result.Horz = x.FormatSpecifique.Horz;
                else if (x.FormatGeneral != null)
                    result.Horz = x.FormatGeneral.Horz;
                if (x.FormatSpecifique.Vert != null && x.IsFormatAvanced)
                    result.Vert = x.FormatSpecifique.Vert;
                else if (x.FormatGeneral != null)
                    result.Vert = x.FormatGeneral.Vert;
                if (x.FormatSpecifique.IsBarre != null && x.IsFormatAvanced)
                    result.IsBarre = x.FormatSpecifique.IsBarre;
                else if (x.FormatGeneral != null)
                    result.IsBarre = x.FormatGeneral.IsBarre;
                return result;
            });
        }

        /// <summary>
        /// The key bundles all three inputs, so the same two formats merged with a different
        /// advanced flag count as distinct entries.
        /// </summary>
        public Format Fusionner(IReadOnlyFormat formatGeneral, IReadOnlyFormat formatSpecifique, bool isFormatAvanced)
        {
            var key = new FormatMergeKey(formatGeneral, formatSpecifique, isFormatAvanced);
            return _fusionner(key);
        }

        /// <summary>
        /// Lists the formats produced by the merge function so far, through the getter returned
        /// with it.
        /// </summary>
        internal IEnumerable<Format> GetMergedFormats() => _getResults();


        sealed class FormatMergeKey : IEquatable<FormatMergeKey>
        {
            readonly IReadOnlyFormat _formatGeneral;
            readonly IReadOnlyFormat _formatSpecifique;
            readonly bool _isFormatAvanced;
            internal FormatMergeKey(IReadOnlyFormat formatGeneral, IReadOnlyFormat formatSpecifique, bool isFormatAvanced)
            {
                _formatGeneral = formatGeneral;
                _formatSpecifique = formatSpecifique;
                _isFormatAvanced = isFormatAvanced;
            }

            internal IReadOnlyFormat FormatGeneral => _formatGeneral;

            internal IReadOnlyFormat FormatSpecifique => _formatSpecifique;

            internal bool IsFormatAvanced => _isFormatAvanced;

            /// <summary>
            /// Two keys match when the flags are equal and both general formats are null or equal,
            /// with the specific formats compared by their own Equals.
            /// </summary>
            public bool Equals(FormatMergeKey other)
            {
                if (ReferenceEquals(this, other))
                    return true;
                if (other == null)
                    return false;
                if (IsFormatAvanced != other.IsFormatAvanced)
                    return false;
                // With no general format, a key matches only another key without one, and a null
                // specific format on either side never matches.
                if (FormatGeneral == null)
                {
                    if (other.FormatGeneral != null)
                        return false;
                    return FormatSpecifique != null && other.FormatSpecifique != null && FormatSpecifique.Equals(other.FormatSpecifique);
                }
                return FormatGeneral.Equals(other.FormatGeneral) && FormatSpecifique.Equals(other.FormatSpecifique);
            }

            /// <summary>
            /// The hash combines the same three values that Equals compares.
            /// </summary>
            public override int GetHashCode() => HashCodeHelper.GetHashCode(FormatGeneral, FormatSpecifique, IsFormatAvanced);

            public override bool Equals(object obj) => obj is FormatMergeKey key && Equals(key);
        }
    }
}
