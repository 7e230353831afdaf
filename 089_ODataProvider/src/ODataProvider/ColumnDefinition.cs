/*
 * Holds a column's name, size and provider type code; MetaInfoFactory builds type-information
 * result-set columns from arrays of these.
 */
namespace ODataProvider
{
    internal partial class ColumnDefinition
    {
        public string Name;

        public int Size;

        public int ProviderType;

        public ColumnDefinition(string name, int size, int providerType)
        {
            this.Name = name;
            this.Size = size;
            this.ProviderType = providerType;
        }
    }
}
