/*
 * Builds generated source text through writer calls that each return the same builder, so they can
 * be chained. All methods share the Output buffer, an indent depth applied after each NewLine, and
 * a counter per variable base name that gives repeated declarations numbered names. Variables
 * follow a create, get, release order like a stack. Subclasses supply only GetLanguageName, which
 * Unsupported puts into its error.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    internal abstract class CodeBuilder
    {
      private int indentLevel;
      /// <summary>
      /// For each base name, the suffix of the innermost live variable: 0 means the bare name, n
      /// &gt; 0 means name plus n, and a negative value means no live variable.
      /// </summary>
      private TypedHashtable<string, int> variableCounters;
      protected internal TextBuilder Output;

      public abstract string GetLanguageName();

      /// <summary>
      /// The "ctx" counter is created here so GetContextVariable works before any
      /// CreateContextVariable call; a ProviderException from this call is caught and ignored.
      /// </summary>
      public CodeBuilder()
      {
        this.Output = new TextBuilder();
        this.variableCounters = new TypedHashtable<string, int>();
        try
        {
          this.CreateVariable("ctx");
        }
        catch (ProviderException)
        {
        }
      }

      public override string ToString()
      {
        return this.Output.ToString();
      }

      public CodeBuilder Indent()
      {
        ++this.indentLevel;
        this.Output.oS("  ");
        return this;
      }

      /// <summary>
      /// The level never drops below zero. When Output ends with the two-space unit, that unit is
      /// removed, which undoes the unit Indent or NewLine has just written.
      /// </summary>
      public CodeBuilder Outdent()
      {
        --this.indentLevel;
        if (this.indentLevel < 0)
          this.indentLevel = 0;
        if (this.Output.P() >= "  ".Length && "  ".Equals(StringHelper.i(this.Output, this.Output.P() - "  ".Length)))
          this.Output.n(this.Output.P() - "  ".Length);
        return this;
      }

      /// <summary>
      /// Writes one two-space unit per indent level after StringUtil2.deb; at level 2 the new line
      /// starts with four spaces.
      /// </summary>
      public CodeBuilder NewLine()
      {
        this.Output.oS(StringUtil2.deb);
        for (int level = this.indentLevel; level > 0; --level)
          this.Output.oS("  ");
        return this;
      }

      public CodeBuilder EndStatement()
      {
        return this.Write(";").NewLine();
      }

      public CodeBuilder Write(string text)
      {
        if (text != null)
          this.Output.oS(text);
        return this;
      }

      public CodeBuilder WriteComment(string text)
      {
        this.WriteEscaped(text, "//", "//", "");
        return this;
      }

      public CodeBuilder WriteCommentRef(ElementNode node)
      {
        return this.WriteComment(node.edb.i(node.M, node.ecw));
      }

      public CodeBuilder WriteFormat(string format, params string[] args)
      {
        this.Output.oS(StringUtil2.QG(format, args));
        return this;
      }

      public CodeBuilder WriteQuoted(string text)
      {
        return this.WriteEscaped(text, "\"", "  + \"", "\"");
      }

      public CodeBuilder TrimTail(int count)
      {
        this.Output.n(this.Output.P() - count);
        return this;
      }

      /// <summary>
      /// Throws a ProviderException when the name fails the StringUtil2.ge check, was never
      /// created, or has been released to a negative counter. For example, counter 0 gives "tmp"
      /// and counter 2 gives "tmp2".
      /// </summary>
      public string GetVariableName(string baseName)
      {
        if (StringUtil2.ge(baseName) || !this.variableCounters.ContainsKey(baseName) || this.variableCounters.Get(baseName) < 0)
          throw new ProviderException("mirorel:compile", "Cannot find variable named: " + baseName + ".");
        int num = this.variableCounters.Get(baseName);
        if (num > 0)
          baseName = baseName + num.ToString();
        return baseName;
      }

      /// <summary>
      /// Trace for "tmp": the first call stores 0 and returns "tmp", the second stores 1 and
      /// returns "tmp1", and the third returns "tmp2".
      /// </summary>
      public string CreateVariable(string baseName)
      {
        if (StringUtil2.ge(baseName))
          throw new ProviderException("mirorel:compile", "The basename should not be empty.");
        int num = -1;
        if (this.variableCounters.ContainsKey(baseName))
          num = this.variableCounters.Get(baseName);
        this.variableCounters.Put(baseName, num + 1);
        return this.GetVariableName(baseName);
      }

      /// <summary>
      /// Returns the name that was live before the decrement. Releasing "tmp" at counter 1 returns
      /// "tmp1" and leaves "tmp" live. Releasing again returns "tmp" and stores -1, after which
      /// GetVariableName throws until CreateVariable is called again.
      /// </summary>
      public string ReleaseVariable(string baseName)
      {
        if (StringUtil2.ge(baseName))
          throw new ProviderException("mirorel:compile", "The basename should not be empty.");
        string str = this.GetVariableName(baseName);
        this.variableCounters.Put(baseName, this.variableCounters.Get(baseName) - 1);
        return str;
      }

      public string CreateContextVariable()
      {
        return this.CreateVariable("ctx");
      }

      public string GetContextVariable()
      {
        return this.GetVariableName("ctx");
      }

      public string ReleaseContextVariable()
      {
        return this.ReleaseVariable("ctx");
      }

      public CodeBuilder WriteContext()
      {
        return this.Write(this.GetContextVariable());
      }

      /// <summary>
      /// Backspace, tab, form feed, carriage return, double quote and backslash are escaped with a
      /// backslash. A newline becomes \n plus suffix, then NewLine, then lineContinuation, so
      /// WriteQuoted of a text holding a newline spans several lines that each start with + ". A
      /// null text writes the bare word null, with no prefix or suffix.
      /// </summary>
      protected internal CodeBuilder WriteEscaped(string text, string prefix, string lineContinuation, string suffix)
      {
        if (text == null)
          return this.Write("null");
        this.Output.oS(prefix);
        for (int index = 0; index < text.Length; ++index)
        {
          char ch = text[index];
          switch (ch)
          {
            case '\b':
              this.Output.oS("\\b");
              continue;
            case '\t':
              this.Output.oS("\\t");
              continue;
            case '\n':
              this.Output.oS("\\n").oS(suffix);
              this.NewLine();
              this.Output.oS(lineContinuation);
              continue;
            case '\f':
              this.Output.oS("\\f");
              continue;
            case '\r':
              this.Output.oS("\\r");
              continue;
            case '"':
            case '\\':
              this.Output.oS('\\').oS(ch);
              continue;
            default:
              this.Output.oS(ch);
              continue;
          }
        }
        this.Output.oS(suffix);
        return this;
      }

      protected internal static string ToIdentifier(string name)
      {
        name = StringUtil2.oT(name, ".", "_");
        name = StringUtil2.oT(name, ":", "_");
        name = StringUtil2.oT(name, "-", "_");
        return name;
      }

      /// <summary>
      /// Always throws, for example "X is not supported in JSP Code Builder."
      /// </summary>
      public void Unsupported(string feature)
      {
        throw new ProviderException("mirorel:compile", feature + " is not supported in " + this.GetLanguageName() + ".");
      }

      /// <summary>
      /// Uses the "MelmeTro" root with the path's directories, not the file name. ".." drops the
      /// last segment and "~" is skipped.
      /// </summary>
      public static string GetNamespaceName(string path)
      {
        return CodeBuilder.BuildNamespace(path, false);
      }

      /// <summary>
      /// The loop stops before the last segment, so the file name never enters the namespace. A
      /// ".." segment removes the latest entry, including the root once it is the only one left:
      /// segments "..", "a", "f" leave just a. "~" is skipped. lowerCase changes only the root's
      /// casing.
      /// </summary>
      public static string BuildNamespace(string path, bool lowerCase)
      {
        path = StringUtil2.oT(path, "/", "\\");
        string[] strArray = StringUtil2.ox(path, true, "\\");
        ObjectList names = new ObjectList();
        if (lowerCase)
          names.Add("melmetro");
        else
          names.Add("MelmeTro");
        for (int index = 0; index < strArray.Length - 1; ++index)
        {
          if (strArray[index].Equals(".."))
          {
            if (names.GetCount() > 0)
              names.Resize(names.GetCount() - 1);
          }
          else if (!strArray[index].Equals("~"))
            names.Add(CodeBuilder.ToIdentifier(strArray[index]));
        }
        return StringUtil2.Su(".", (string[]) names.ToArray(typeof (string)));
      }

      /// <summary>
      /// The last path segment, with '.', ':' and '-' replaced by '_'; e.g. a\b\my-page.mirorel gives
      /// my_page_mirorel.
      /// </summary>
      public static string GetClassName(string path)
      {
        path = StringUtil2.oT(path, "/", "\\");
        string[] strArray = StringUtil2.ox(path, true, "\\");
        if (strArray.Length == 0)
          throw new ProviderException("", "Cannot get class name from filename: " + path);
        return CodeBuilder.ToIdentifier(strArray[strArray.Length - 1]);
      }
    }

}
