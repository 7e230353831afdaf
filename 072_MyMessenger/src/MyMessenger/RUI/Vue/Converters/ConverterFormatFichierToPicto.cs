/*
 * One-way WPF converter that turns a DocumentPatronVM into an icon image loaded from the
 * application's packaged pictogram resources. A document whose ExportationDetail is false always
 * gets the A icon. Otherwise the icon follows the file type: TXT, CSV and XML map to T, C and X,
 * and any other type falls back to A.
 */
using MyFile.Data.BI.Classe;
using MyMessenger.RUI.VueModele;
using System;
using System.Text.Encodings.Web;
using System.Windows.Data;
using System.Windows.Media;

namespace MyMessenger.RUI.Vue.Converters
{
    internal sealed class ConverterFormatFichierToPicto : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DocumentPatronVM documentPatron)
            {
                if (!documentPatron.ExportationDetail)
                {
                    // A new ImageSourceConverter parses the pack URI on every call; the resulting
                    // image is not cached here.
                    return new ImageSourceConverter().ConvertFromString($"pack://application:,,,/MyMessenger.RUI;component/Build-Temp/Vue/Pictogrammes/{'A'}.ico");
                }

                return documentPatron.DocumentPatron.TypeFicher switch
                {
                    EnumMyFileType.TXT => new ImageSourceConverter().ConvertFromString($"pack://application:,,,/MyMessenger.RUI;component/Build-Temp/Vue/Pictogrammes/{'T'}.ico"),
                    EnumMyFileType.CSV => new ImageSourceConverter().ConvertFromString($"pack://application:,,,/MyMessenger.RUI;component/Build-Temp/Vue/Pictogrammes/{'C'}.ico"),
                    EnumMyFileType.XML => new ImageSourceConverter().ConvertFromString($"pack://application:,,,/MyMessenger.RUI;component/Build-Temp/Vue/Pictogrammes/{'X'}.ico"),
                    _ => new ImageSourceConverter().ConvertFromString($"pack://application:,,,/MyMessenger.RUI;component/Build-Temp/Vue/Pictogrammes/{'A'}.ico"),
                };
            }
            // Any other value, null included, yields null, so the bound image shows nothing.
            return null;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings using this converter must stay one-way; writing a value back throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
