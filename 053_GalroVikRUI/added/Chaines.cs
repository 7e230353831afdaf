// Hiders of the assembly's literals: called signatures only, see README "Hidden strings left unreadable".

/// <summary>Literal of the given key.</summary>
internal static class j
{
    internal static string fl(int cle) => "";
}

namespace GalroVik.RUI.Interne.CSharpLib
{
    /// <summary>Named literals of the controls' template parts and messages.</summary>
    internal static class Chaine
    {
        internal static readonly string VspaceLst_32_Espace_TextBox_Espace_EditableTextBox = "";
        internal static readonly string Espace_PART_EditableTextBox_Espace_is_Espace_required_Espace_in_Espace_the_Espace_template_Espace_for_Espace_the_Espace_AutoCompleteBox = "";
    }
}
