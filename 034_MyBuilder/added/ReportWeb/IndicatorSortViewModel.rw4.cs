internal sealed partial class IndicatorSortViewModel
{
    /// <summary>
    /// The indicators are read again from the sort and the report's fields.
    /// </summary>
    private void Actualiser()
    {
        InternalInit();
        OnPropertyChanged(_INDICATEURS);
    }
}
