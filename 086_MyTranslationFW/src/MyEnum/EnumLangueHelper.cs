/*
 * Maps EnumLangue values to ISO codes, cultures and localized display labels, and maps a label
 * back to a value. GetCultureInfo builds on GetIsoCulture, which ManagerLangue also uses to test
 * the current culture. GetEnum compares its input with GetLibelle output, so it depends on the
 * resource labels in force. Each mapping throws ArgumentOutOfRangeException for values or text it
 * does not recognize.
 */
using System.Collections.Generic;
using System.Globalization;

namespace MyTranslation.FW.MyEnum;

public static partial class EnumLangueHelper {
    public static CultureInfo GetCultureInfo(this EnumLangue langue) =>
        new(GetIsoCulture(langue));
    
    public static string GetLibelle(this EnumLangue langue) {
        return langue switch {
            EnumLangue.Francais => Traduction.rs_Francais,
            EnumLangue.Anglais  => Traduction.rs_English,
            _                   => throw new System.ArgumentOutOfRangeException(),
        };
    }

    public static EnumLangue GetEnum(string langue) {
        // Case is ignored, so input that differs from a label only in letter case still matches;
        // text that matches neither label reaches the throw below.
        if (string.Equals(EnumLangue.Francais.GetLibelle(), langue, System.StringComparison.OrdinalIgnoreCase)) {
            return EnumLangue.Francais;
        }

        if (string.Equals(EnumLangue.Anglais.GetLibelle(), langue, System.StringComparison.OrdinalIgnoreCase)) {
            return EnumLangue.Anglais;
        }

        throw new System.ArgumentOutOfRangeException();
    }

    public static string GetIsoCulture(EnumLangue langue) {
        return langue switch {
            EnumLangue.Francais => "fr",
            EnumLangue.Anglais  => "en",
            _                   => throw new System.ArgumentOutOfRangeException(nameof(langue), langue, null)
        };
    }

    public static IEnumerable<EnumLangue> GetLanguesIHM() {
        // Yields the values from GetValues in their order, skipping Anglais.
        foreach (EnumLangue langue in EnumLangue.Francais.GetValues()) {
            if (langue != EnumLangue.Anglais) {
                yield return langue;
            }
        }
    }
}
