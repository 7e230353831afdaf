using MyKernel.BI.BI.Interface;

namespace MyBuilder.BI.BI.Classe
{
    public partial class Format
    {
        /// <summary>
        /// A new format that keeps the first format's place (its Tag, which Copy leaves alone) and takes the source's
        /// values (its callers, the pivot-table and listing formats, build a fresh set of their styles, each
        /// from the style of the first set and the same style of the source set).
        /// </summary>
        internal static Format CopierFormat(Format format, Format formatSource)
        {
            var copie = new Format { Tag = format.Tag };
            copie.Copy(formatSource, CopyArgs.Defaut);
            return copie;
        }

        /// <summary>The same, for the listing's styles built from their copies (FormatListing.ConvertFromCodeCsharp).</summary>
        internal static Format SetConvertFromCodeCsharp(Format format, Format elementCopie) => CopierFormat(format, elementCopie);
    }
}
