/*
 * Mutable record for one column: name, position, type code, source, optional formula and label.
 * The shorter constructors chain into the full one, with source defaulting to the name and formula
 * and label to null.
 */
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;
using System.ComponentModel.Design;

namespace ODataProvider {
  internal sealed partial class ColumnDescriptor {
    public string Name;
    public int Ordinal;
    public int DataType;
    public string Source;
    public EvdeFen.Sql.IFormula Formula;
    public string Label;

    public ColumnDescriptor(string name, int ordinal, int dataType) : this(name, name, ordinal, dataType) {
    }

    public ColumnDescriptor(string name, string source, int ordinal, int dataType) : this(name, source, ordinal, dataType, null, null) {
    }

    public ColumnDescriptor(string name, string source, int ordinal, int dataType, EvdeFen.Sql.IFormula formula, string label) {
      Name = name;
      this.DataType = dataType;
      Ordinal = ordinal;
      Source = source;
      Formula = formula;
      Label = label;
    }
  }
}
