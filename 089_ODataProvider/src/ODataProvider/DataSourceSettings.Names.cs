// DataSourceSettings.y(), the culture of the connection's values (BatchOperationManager hands it to its batch statements),
// GetCulture, as 087's MemoryBatchManager reads Options.Y() (ConnectionSettings4.GetCulture) at the same place.
// DataSourceSettings.cs is in the build, so this is an extension.
namespace ODataProvider {
    internal static class DataSourceSettingsNames {
        public static System.Globalization.CultureInfo y(this DataSourceSettings settings) { return settings.GetCulture(); }
    }
}
