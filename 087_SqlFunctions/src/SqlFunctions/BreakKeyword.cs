using System;

namespace SqlFunctions
{
	/// <summary> A Keyword object.
	/// </summary>
	internal sealed class BreakKeyword:BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
		/// <summary> The name of this keyword </summary>
		private System.String keywordName;
		
		//The element of this keyword.
		private ElementNode element;


		/// <summary> Create a break keyword. </summary>
		public BreakKeyword(ElementNode a)
		{
            this.element = a;
            this.keywordName = BreakKeyword.KeywordDefinition.GetKeyFor(a);
            // Any attribute on a break element is rejected when the script is built.
            if (a.ecv != null && a.ecv.GetCount()> 0)
            {
                throw new ScriptException(this.GetKeywordName(), this.GetKeywordName() + " should not have any attributes.", this.element);
            }
        }

		public void Execute(RequestContext context)
		{
			context.SetStage(this.element.p);
			context.NotifyEnter(this);
			// Always throws; the finally still sends the exit notice as the exception leaves.
			try
			{
				throw new BreakException(this.element);
			}
			finally
			{
				context.NotifyExit(this);
			}
        }

		/// <summary> Gets the keyword name used in the catalog. </summary>
		public System.String GetKeywordName()
		{
            return keywordName;
        }

		/// <summary> Generates the precompiled code for the keyword. </summary>
		public void GenerateCode(CodeBuilder builder)
		{
			if(builder is DefaultCodeBuilder)
			{
				this.WriteCompiled((DefaultCodeBuilder) builder);
				return ;
			}
			builder.Unsupported(this.GetKeywordName());
		}

		/// <summary> Generate the pre-compiled form of this particular keyword. </summary>
		private void WriteCompiled(DefaultCodeBuilder builder)
		{
			if (element != null)
			{
                builder.WriteCommentRef(this.element).NewLine();
            }

            // Compiled code throws the break exception directly instead of calling this keyword.
            builder.Write("throw new MIRORELBreakException(null)").EndStatement();
		}

		/// <summary> The keyword name and namespace constants. </summary>
		internal static KeywordDescriptor KeywordDefinition = new KeywordDescriptor("break", "mirorel:break", "api:break", "arc:break", System.Array.Empty<System.String>());
	}
}
