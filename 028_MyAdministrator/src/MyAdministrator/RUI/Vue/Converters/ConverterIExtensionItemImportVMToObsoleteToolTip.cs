/*
 * Builds the tooltip text for an obsolete maintainable item. It lists each obsolete rule's
 * description and indented detail. If no rule is marked obsolete, it falls back to the generic
 * obsolete message. Items that are not obsolete and non-item values get an empty string. The
 * designer always shows the generic message. One-way only.
 */
using System.Windows.Data;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue;
using MyTranslation.FW;

namespace MyAdministrator.RUI.Vue.Converters;

public sealed class ConverterIExtensionItemImportVMToObsoleteToolTip : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (ResourceDictionaryDesign.IsInDesignMode)
        {
            return Traduction.rs_ModeleObsolete;
        }

        if (value is IMaintenableItem { IsObsolete: true } maintenableItem)
        {
            // Only rules flagged obsolete themselves are listed, even though the item as a whole
            // is obsolete.
            List<MyKernel.RUI.VueModele.RegleBase> list = maintenableItem.ReglesInfo.Where(r => r.IsObsolete).ToList();
            if (list.Any())
            {
                string text = string.Empty;
                foreach (MyKernel.RUI.VueModele.RegleBase item in list)
                {
                    // A newline is added before every entry except the first, so the text neither
                    // starts nor ends with an empty line.
                    if (!StringHelper.IsStringNullOrEmpty(text))
                    {
                        text += Environment.NewLine;
                    }

                    text += item.Description;
                    // An empty Detail adds nothing. For example, rule A with detail "x" followed
                    // by rule B without one gives "A", newline, five spaces and "x", newline, "B".
                    if (!StringHelper.IsStringNullOrEmpty(item.Detail))
                    {
                        text += Environment.NewLine;
                        text = text + new string(' ', 5) + item.Detail;
                    }
                }

                return text;
            }

            // The item is obsolete but none of its rules explains why, so the translated generic
            // message is shown instead.
            return Traduction.rs_ModeleObsolete;
        }

        return string.Empty;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
