/*
 * A "case" branch of a select block. The constructor requires the parent element to be a select
 * keyword, reads the value and match attributes, and precompiles a constant regex pattern. The
 * enclosing select calls Matches to test a string against this case and then runs the case through
 * Run. In generated code, a case can only be emitted through EmitMatch, called by the select's own
 * code generation.
 */
#pragma warning disable


namespace SqlFunctions {
	internal sealed class CaseKeyword : SqlFunctions.BaseTag { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.EmitCode(builder); }
		private string name;
		internal static SqlFunctions.KeywordDescriptor Descriptor = new SqlFunctions.KeywordDescriptor("case", "mirorel:case", "api:case", "arc:case", new string[0]);
		private System.Text.RegularExpressions.Regex regexp;
		private SqlFunctions.FormatTemplate caseValue;
		/// <summary>
		/// 0 exact, 1 glob, 2 regex; set from the match attribute and defaulting to exact.
		/// </summary>
		private int matchType;
		private SqlFunctions.ElementNode elementNode;

		public CaseKeyword(SqlFunctions.ElementNode a) {
			elementNode = a;
			name = SqlFunctions.CaseKeyword.Descriptor.GetKeyFor(a);
			matchType = 0;
			SqlFunctions.KeywordFactory.CreateKeyword(elementNode.a());
			// Construction fails unless the parent element's name matches the select keyword.
			if (!SqlFunctions.SelectBlock.SelectKeyword.Matches(elementNode.a().n())) {
				throw new SqlFunctions.ScriptException(KeywordName(), KeywordName() + " cannot be within " + elementNode.a().T() + ".", elementNode);
			}
			SqlFunctions.ItemEnumerator o = elementNode.ecv.k();
			while (o.lA()) {
				SqlFunctions.ConfigAttribute attribute = (SqlFunctions.ConfigAttribute) o.lV();
				string attName = attribute.f();
				string attValue = attribute.k();
				// Attribute names and match values are compared exactly, so "Value" or "Exact" are
				// rejected.
				if (attName.Equals("value")) {
					caseValue = new SqlFunctions.FormatTemplate(attValue, elementNode);
				}
				else if (attName.Equals("match")) {
					if (attValue.Equals("exact")) {
						matchType = 0;
					}
					else if (attValue.Equals("glob")) {
						matchType = 1;
					}
					else if (attValue.Equals("regex")) {
						matchType = 2;
					}
					else {
						throw new SqlFunctions.ScriptException(KeywordName(), "The attribute match can only take the values exact, glob and regex.", elementNode);
					}
				}
				else {
					throw new SqlFunctions.ScriptException(KeywordName(), "Unknown attribute " + attName + ".", elementNode);
				}
			}
			if (caseValue == null) {
				throw new SqlFunctions.ScriptException(KeywordName(), "Attribute value must be specified.", elementNode);
			}
			Compile();
		}
		
		/// <summary>
		/// Only a constant regex pattern is compiled here, so pattern errors surface at parse time
		/// as ScriptExceptions; templated patterns are compiled in Matches.
		/// </summary>
		private void Compile() {
			if (matchType == 2 && (!caseValue.HasFormatters())) {
				try {
					regexp = new System.Text.RegularExpressions.Regex(caseValue.Evaluate(null));
				}
				catch (SqlFunctions.ProviderException wl) {
					throw new SqlFunctions.ScriptException(KeywordName(), wl.P(), elementNode);
				}
				catch (System.ArgumentException ex) {
					throw new SqlFunctions.ScriptException(KeywordName(), ex.Message, elementNode);
				}
			}
		}
		
		public void Run(SqlFunctions.RequestContext env) {
			env.SetStage(elementNode.p);
			env.NotifyEnter(this);
			try {
				SqlFunctions.ItemEnumerator children = elementNode.w().CreateReader();
				while (children.lA()) {
					SqlFunctions.BaseTag keyword = (SqlFunctions.BaseTag) ((SqlFunctions.ElementNode) children.lV()).eda;
					if (keyword != null) {
						keyword.Run(env);
					}
				}
			}
			catch (SqlFunctions.ProviderException ex) {
				env.NotifyError(this, ex);
				throw;
			}
			finally {
				env.NotifyExit(this);
			}
		}
		
		/// <summary>
		/// Exact compares with string Equals. A regex is rebuilt on each call when the pattern has
		/// formatters, and Match searches anywhere, so pattern "ab" matches "xaby".
		/// </summary>
		public bool Matches(string a, SqlFunctions.RequestContext c) {
			switch (matchType) {
				
			case 0: 
				if (a.Equals(caseValue.Evaluate(c))) {
					return true;
				}
				else {
					return false;
				}
				
			case 1: 
				return SqlFunctions.GlobMatcher.d(a, caseValue.Evaluate(c));
				
			case 2: 
				if (caseValue.HasFormatters() || regexp == null) {
					regexp = new System.Text.RegularExpressions.Regex(caseValue.Evaluate(c));
				}
				return regexp.Match(a).Success;
				
			default: 
				return false;
				
			}
		}
		
		public string KeywordName() {
			return this.name;
		}

		public void EmitCode(SqlFunctions.CodeBuilder w) {
			if (w is SqlFunctions.DefaultCodeBuilder) {
				EmitDefault((SqlFunctions.DefaultCodeBuilder) w);
				return ;
			}
			
			w.Unsupported(KeywordName());
		}
		
		private void EmitDefault(SqlFunctions.DefaultCodeBuilder w) {
			// Compiling a case on its own always fails; its code comes from EmitMatch instead.
			throw new SqlFunctions.ProviderException(SqlFunctions.KeywordDescriptor.QualifyKey(KeywordName(), "compile"), "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		public void EmitMatch(SqlFunctions.CodeBuilder w, string X, string Y) {
			if (w is SqlFunctions.DefaultCodeBuilder) {
				EmitMatchDefault((SqlFunctions.DefaultCodeBuilder) w, X, Y);
				return ;
			}
			
			w.Unsupported(KeywordName());
		}
		
		/// <summary>
		/// X names the variable holding the tested value. Y, when given, names a flag the generated
		/// branch sets to true after running the case's children.
		/// </summary>
		private void EmitMatchDefault(SqlFunctions.DefaultCodeBuilder w, string X, string Y) {
			w.WriteComment(KeywordName()).NewLine();
			w.Write("if (");
			w.WriteConstructor("MIRORELCaseKeyWord", new object[]{KeywordName(), matchType, caseValue}).WriteFormat(".matches({0}, {1})) ", new string[]{X, w.GetContextVariable()}).Write("{").NewLine().Indent();
			
			SqlFunctions.ItemEnumerator children = elementNode.w().CreateReader();
			while (children.lA()) {
				SqlFunctions.BaseTag keyword = (SqlFunctions.BaseTag) ((SqlFunctions.ElementNode) children.lV()).eda;
				if (keyword != null) {
					keyword.EmitCode(w);
				}
			}
			
			if (Y != null) {
				w.WriteFormat("{0} = true", new string[]{Y}).EndStatement();
			}
			
			w.Outdent().Write("}").NewLine();
		}
	}
}
