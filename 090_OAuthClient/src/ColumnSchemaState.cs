/*
 * Holds one column's source description: a name, a field kind, a column object and a list of
 * attribute strings. It exposes each one through a get and set pair of IColumnSource methods. Name
 * starts empty and Kind starts as Unknown until a setter changes them.
 */
using EvdeFen.Sql;
namespace OAuthClient {
internal class ColumnSchemaState : IColumnSource {
    public ColumnInfo Column;
    public ItemList<string> Attributes;
    public string GetSourceName(){return Name;}
    public ProviderUtilities.FieldKind GetSourceKind(){return Kind;}
    public ColumnInfo GetSourceColumn(){return Column;}
    public ItemList<string> GetSourceNames(){return Attributes;}
    public void SetSourceName(string name){Name=name;}
    public void SetSourceKind(ProviderUtilities.FieldKind kind){Kind=kind;}
    public void SetSourceColumn(ColumnInfo column){Column=column;}
    public void SetSourceNames(ItemList<string> names){Attributes=names;}
    public string Name="";
    public ProviderUtilities.FieldKind Kind=ProviderUtilities.FieldKind.Unknown;
}
}
