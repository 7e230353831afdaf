namespace GalroVik.FW.MyEnum
{
    /// <summary>
    /// Buttons shown by a message box (see EnumBoutonsDialogHelper).
    /// </summary>
    public enum EnumBoutonsDialog
    {
        Ok,
        OkCancel,
        OkAutre,
        YesNo,
        YesNoCancel,
        YesNoAutre,
        CancelAutre,
        OKCancelAutre,
        /// <summary>A close button alone: the Ok button.</summary>
        Fermer = Ok,
        /// <summary>With Fermer (Fermer | BoutonPerso), the custom button beside it: OkAutre.</summary>
        BoutonPerso = OkAutre,
        OK = Ok,
        OKCancel = OkCancel,
        OuiNon = YesNo,
        OuiNonAnnuler = YesNoCancel
    }

    /// <summary>
    /// Button by which the user closed a message box.
    /// </summary>
    public enum EnumDialogResult
    {
        Ok,
        Cancel,
        Yes,
        No,
        Autre,
        /// <summary>The custom button (EnumBoutonsDialog.BoutonPerso), the Autre button.</summary>
        BoutonPerso = Autre,
        OK = Ok,
        Oui = Yes,
        Non = No,
        Ignorer = 5,
        YESTOALL = 6,
        YESYESTOALL = 7,
        abandon = 8,
        Annuler = Cancel,
        non = No,
        oui = Yes
    }

    /// <summary>
    /// Position in a month of a weekday (first Monday...); the English names are the same values.
    /// </summary>
    public enum EnumPositionOrdinale
    {
        Premier,
        Deuxieme,
        Troisieme,
        Quatrieme,
        Dernier,

        First = Premier,
        Second = Deuxieme,
        Third = Troisieme,
        Fourth = Quatrieme,
        Last = Dernier
    }
}
