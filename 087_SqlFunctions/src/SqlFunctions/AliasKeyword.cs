/*
 * Turns an alias element into a call to a named target with a freshly built item. The constructor
 * reads the element's attributes into Aliases, one FormatTemplate per attribute, and looks up
 * AliasTarget in the host's shared variables. Execute runs ExecuteAliases inside enter, error and
 * exit notifications. ExecuteAliases evaluates each template against the live context, collects
 * the results on a new item whose parent is the current input, and runs AliasTarget with it.
 * GenerateCode emits equivalent code only for a DefaultCodeBuilder.
 */
using SqlFunctions;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// An alias keyword object.
    /// </summary>
    internal sealed class AliasKeyword : BaseTag
    { void BaseTag.WN(RequestContext context) { this.Execute(context); } void BaseTag.WU(CodeBuilder builder) { this.GenerateCode(builder); }
        /// <summary>
        /// The name of the keyword.
        /// </summary>
        private System.String keywordName;
        /// <summary>
        /// The element of this keyword.
        /// </summary>	
        private ElementNode element;
        /// <summary>
        /// Keys are the attribute names read in the constructor; each template is evaluated only
        /// when the keyword executes.
        /// </summary>
        protected internal TypedHashtable<System.String, FormatTemplate> Aliases = new TypedHashtable<System.String, FormatTemplate>();
        /// <summary>The namespace.</summary>
        protected internal System.String AliasTarget = "";

        ///<summary>Create a new alias keyword.</summary>
        public AliasKeyword(ElementNode a)
        {
            this.element = a;
            this.keywordName = AliasKeyword.KeywordDefinition.GetKeyFor(a);
            // The target is looked up in the host's shared variables with a key taken from the
            // element, then cast to string.
            this.AliasTarget = ((System.String)RequestHost.GetSharedVariables().f((System.Object)this.element.n()));
            try
            {
                ItemEnumerator attributes = a.ecv.CreateReader();
                while (attributes.lA())
                {
                    ConfigAttribute attribute = ((ConfigAttribute)attributes.lV());
                    System.String name = attribute.f();
                    System.String value = attribute.k();
                    // The element is passed to each template together with the attribute value.
                    this.Aliases.Put(name, new FormatTemplate(value, this.element));
                }
            }
            catch (ProviderException ex)
            {
                // Wrapping the failure in a ScriptException ties it to this keyword's name and
                // element.
                throw new ScriptException(keywordName, "Unable to parse keyword: " + ex.P(), this.element);
            }
        }

        public void Execute(RequestContext context) {
            // The stage is set before NotifyEnter, so listeners see this element's position.
            context.SetStage(element.p);
            context.NotifyEnter(this);
            try
            {
                AliasKeyword.ExecuteAliases(this, context);
            }
            catch (ProviderException ex)
            {
                // NotifyError runs before the rethrow, so the original exception still reaches the
                // caller.
                context.NotifyError(this, ex);
                throw;
            }
            finally
            {
                // Runs on success and on any exception, so every NotifyEnter is matched by a
                // NotifyExit.
                context.NotifyExit(this);
            }
		}
		
		/// <summary>Executes the keyword on a particular execution context.</summary>
		public static void ExecuteAliases(AliasKeyword keyword, RequestContext context)
		{
			// The current input is captured before the new item exists so that it can become that
			// item's parent.
			AttributeItem input = context.GetCurrentInput();
			AttributeItem item= context.CreateItem();
            ItemEnumerator names = StringUtil2.QY(keyword.Aliases);
			while (names.lA())
			{
                System.String name = ((System.String)names.lV());
				FormatTemplate template = (FormatTemplate) keyword.Aliases.Get(name);
				// Each template is evaluated against the context at execution time, so one keyword
				// can yield different values on each run.
				item.AddAttribute(name, template.Evaluate(context));
			}
			item.AddParent(input);
			// The three trailing arguments are passed as null.
			context.ExecuteNamed(keyword.AliasTarget, item, null, null, null);
		}

		/// <summary>Generates the precompiled code for the keyword.</summary>
		public void GenerateCode(CodeBuilder builder)
		{
			// Any other builder type gets Unsupported with this keyword's name instead of code.
			if (builder is DefaultCodeBuilder)
			{
				this.WriteCompiled((DefaultCodeBuilder) builder);
				return;
			}
			builder.Unsupported(this.GetKeywordName());
		}
		
		/// <summary>Gets the keyword name.</summary>
		public System.String GetKeywordName()
		{
            return keywordName;
		}

		/// <summary>Generate the pre-compiled form of this particular keyword.</summary>
		private void WriteCompiled(DefaultCodeBuilder builder)
		{
			// Two slots hold the keyword name and target, then each alias takes a name slot and a
			// template slot; 3 aliases give 3 * 2 + 2 = 8.
			var size =Aliases.GetCount() * 2 + 2;
            System.Object[] values = new System.Object[size];            
			var index = 0;
			values[index++] = keywordName;
			values[index++] = AliasTarget;
            ItemEnumerator names = StringUtil2.QY(Aliases);
            while(names.lA())
			{
                System.String name = ((System.String)names.lV());
                // Templates are written in their ToString form, not their evaluated value.
                System.String template = ((FormatTemplate)Aliases.Get(name)).ToString();
				values[index++] = name;
				values[index++] = template;
			}
			builder.Write("MIRORELAliasKeyWord.Exec(");
			// The emitted constructor receives the keyword name and the whole values array as its
			// two arguments.
			builder.WriteConstructor("MIRORELAliasKeyWord", new System.Object[]{this.GetKeywordName(), values}).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}

		/// <summary>
		/// The keyword name and namespace constants.
		/// </summary>
		internal static KeywordDescriptor KeywordDefinition = new KeywordDescriptor("alias", null, null, null, System.Array.Empty<System.String>());
	}
}
