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
        OK = Ok,
        OKCancel = OkCancel,
        OuiNon = YesNo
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
        OK = Ok,
        Oui = Yes,
        Non = No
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
