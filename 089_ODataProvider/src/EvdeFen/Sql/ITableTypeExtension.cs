namespace EvdeFen.Sql
{
    ///<summary>
    ///<p>An extensible interface to indicate the catalog e.g. DatabaseMetaData.getTableTypes()</p>
    ///</summary>
    public interface ITableTypeExtension
    {
        ///<summary>
        // Return an array of the types defined for table that can be retrieved from the metadata table.
        ///</summary>
        ///<return>such as {"TABLE"}</return>
        string[] GetTableTypes();

        ///<summary>
        // Return an array of the types defined for table that can be retrieved from the metadata table.
        ///</summary>
        ///<return>such as {"VIEW"}</return>
        string[] GetViewTypes();
    }
}
