using MyTableur.FW.FW.MyEnum;

internal sealed partial class AdvancedAlerteVM
{
    /// <summary>
    /// The kind of advanced alert edited, which sets the number of icons or colours.
    /// </summary>
    private EnumAlerteAvanced GetTypeAlerte() => _typeAlerte;
}
