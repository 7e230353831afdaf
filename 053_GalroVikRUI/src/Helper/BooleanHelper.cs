/*
 * Maps a bool to a translated label: true gives Traduction.rs_Oui and false gives
 * Traduction.rs_Non.
 */
using MyTranslation.FW;

namespace GalroVik.RUI.Helper;

public static class BooleanHelper
{
    public static string GetLibelleOuiNon(this bool value) => !value ? Traduction.rs_Non : Traduction.rs_Oui;
}
