/*
 * Concatenates all values of a multi-valued attribute, separated by a delimiter that defaults to a
 * comma. Both Evaluate entry points route to Apply.
 */
namespace SqlFunctions {
  internal class JoinValuesFormatter : TableLoader {
  	/// <summary>
  	/// The explicit TableLoader implementation and the public Evaluate both forward to Apply, so
  	/// behaviour changes belong in Apply.
  	/// </summary>
  	string TableLoader.Evaluate(string[] values, string[] parameters) { return Apply(values, parameters); }

    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.vendor.example/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></mirorel:info>";
    }

    public string Evaluate(string[] values, string[] args) { return Apply(values, args); }
    public string Apply(string[] values, string[] args) {
      // Concatenate all values of an attribute and return a string with with values delimited by delim

      if ((values == null) || (values.Length < 1)) {
        throw new ProviderException(StringUtil2.Qx(this), "Attribute value is required.");
      }
      string delimiter = ",";
      // An empty first parameter gives an empty delimiter, and the values are then joined with
      // nothing between them.
      if ((args != null) && (args.Length != 0)) {
        delimiter = args[0];
      }

      string result = "";

      for (int i = 0; i < values.Length; i++) {
        // The delimiter goes only between values: ["a","b","c"] with ";" gives "a;b;c".
        result = result + values[i] + ((i == (values.Length - 1)) ? "" : delimiter);
      }

      return result;
    }
  } // JoinValuesFormatter
}
