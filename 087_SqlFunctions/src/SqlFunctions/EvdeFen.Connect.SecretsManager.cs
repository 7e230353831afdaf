/*
 * Describes one column by name and turns it into a ColumnInfo for a given index and table name.
 * SetScopeSettings must be called before CreateMetaInfo, because every name argument that
 * CreateMetaInfo builds reads scopeSettings.UpperCaseIdentifiers, and a null scopeSettings throws
 * NullReferenceException.
 */
using System.ComponentModel;



using EvdeFen.Sql;

namespace SqlFunctions {
   internal class ColumnDescriptor
   {
      public readonly string ColumnName;
      public readonly string DisplayName;
      private MetadataOptions scopeSettings;

      public ColumnDescriptor(string columnName, string displayName) {
         ColumnName = columnName;
         DisplayName = displayName;
      }

      public void SetScopeSettings(MetadataOptions settings) {
         scopeSettings = settings;
      }

      public ColumnInfo CreateMetaInfo(int index, string tableName) {
         // Table and column names are each passed twice. When UpperCaseIdentifiers is true, these
         // four values and the two fixed strings all go through StringUtil2.gs; otherwise all six
         // are passed unchanged.
         return new MetaInfo(index, scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs("EvdeFen") : "EvdeFen", scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs("Connect") : "Connect", scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs(tableName) : tableName, scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs(tableName) : tableName, scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs(ColumnName) : ColumnName, scopeSettings.UpperCaseIdentifiers ? StringUtil2.gs(ColumnName) : ColumnName, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
      }
   }
}
