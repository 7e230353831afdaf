/*
 * Combines the attribute value, taken as a base path, with a path parameter. Bases starting with
 * "~" are joined segment by segment with ".." handling; other bases go through StringUtil2.k and
 * then Path.GetFullPath.
 */
namespace SqlFunctions {
  internal class PathCombineFormatter : AttributeFormatterBase, TableLoader {
    public string GetHelp() {
      return "<mirorel:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'><ns prefix='Path'           name='http://www.vendor.example/formatters/path' /><input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/><output desc='The combined path.' /></mirorel:info>";
    }

    public override string Format(string value, string[] args) {
      // Combines two path strings

      if (args.Length < 1) throw new ProviderException(StringUtil2.Qx(this), "You must set one parameter.");

      string result = value;
      string path = args[0];

      // A parameter starting with "/" is returned as is, and the base is discarded.
      if (path.StartsWith("/"))
        return path;
      if (result.StartsWith("~")) {
        result = TrimTrailing(result, '/');
        string[] parts = StringHelper.Split(path, "/");
        for (int i = 0; i < parts.Length; i++) {
          if ((parts[i]).Equals("..")) {
            // ".." drops the text from the last '/' of result onwards: "~/a/b/" with "../c"
            // becomes "~/a/b", then "~/a", then "~/a/c".
            result = StringHelper.SubstringRange(result, 0, result.LastIndexOf('/'));
          } else {
            result = result + "/" + parts[i];
          }
        }
				if (path.EndsWith("/") && (!result.EndsWith("/")))
					result += "/";
      }
      else {
        result = StringUtil2.k(result, path);
        // GetFullPath normalises the combined path and resolves a relative one against the
        // process's current directory.
        result = System.IO.Path.GetFullPath(result);
      }


      return result;
    }

    string TrimTrailing(string text, char trailing) {
      string trimmed = text;
      // Walks backwards, removing one trailing character per match, and stops at the first other
      // character, so "~/a//" becomes "~/a".
      for (int i = text.Length - 1; i >= 0; i--) {
        if (text[i] == trailing)
          trimmed = StringHelper.SubstringRange(trimmed, 0, trimmed.Length - 1);
        else
          break;
      }
      return trimmed;
    }
  } // PathCombineFormatter
}
