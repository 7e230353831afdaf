/*
 * Mutable record of a column name, width and alias. The two-argument constructor sets the alias to
 * an empty string, not null.
 */
using System.Data.Common;
using System.Xml.Serialization;

using EvdeFen.Sql;
using System.Net.Http;
using System.Security.Authentication;

using ODataProvider;
using System.ComponentModel.Design;

namespace ODataProvider {
  internal sealed class ColumnSpec {
    public string Name;
    public int Width;
    public string Alias;

    public ColumnSpec(string name, int width) : this(name, "", width) {
    }

    public ColumnSpec(string name, string alias, int width) {
      Name = name;
      Width = width;
      this.Alias = alias;
    }
  }
}
