/*
 * Mutable implementation of IColumnDescriptor that holds a column name, a data kind (String unless
 * set), a ColumnInfo and a list of string values, each read and replaced through a getter and
 * setter pair with no checks.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
  internal class ColumnBinding : IColumnDescriptor
  {
    public string Name = "";
    public ProviderHelpers.DataKind Kind = ProviderHelpers.DataKind.String;

    /// <summary>
    /// Stays null until SetColumnInfo is called, and GetColumnInfo hands back whatever reference
    /// was stored.
    /// </summary>
    public ColumnInfo Column;

    public ItemList2<string> Arguments;

    public string GetColumnName()
    {
      return Name;
    }

    public ProviderHelpers.DataKind GetColumnType()
    {
      return Kind;
    }

    public ColumnInfo GetColumnInfo()
    {
      return Column;
    }

    public ItemList2<string> GetColumnValues()
    {
      return Arguments;
    }

    public void SetColumnName(string value)
    {
      Name = value;
    }

    public void SetColumnType(ProviderHelpers.DataKind value)
    {
      Kind = value;
    }

    public void SetColumnInfo(ColumnInfo value)
    {
      Column = value;
    }

    public void SetColumnValues(ItemList2<string> value)
    {
      Arguments = value;
    }
  }
}
