namespace DataAccess
{
	/// <summary>
	/// The include keyword (mirorel:include; ScriptElement reads a language include's language, b, and text, f): runs an
	/// included script when no language is set, else gives the file's text. It follows 087's IncludeTag
	/// (087_SqlFunctions/src/SqlFunctions/IncludeTag.cs); the script is read and parsed by MirorelScriptRunner (087's
	/// ScriptRunner). 087's other two loaders are not had: a script kept in the request's data source (OpenLocalFile) and a
	/// compiled script of the resource table (TryLoadResource), as 088's ExecutionContext holds neither; ParseNode has no
	/// parent setter, so the included root is added under the include without its parent being set.
	/// </summary>
	internal sealed class KeyValueElement : IQueryHandler
	{
		internal static ElementDefinition Descriptor = new ElementDefinition("include", "mirorel:include", "api:include", "arc:include", System.Array.Empty<string>());

		private string name;
		private ParseNode node;
		private FormatString fileTemplate;
		private string language;
		private string baseDirectory;
		/// <summary>087's cache: loaders (by the path as given) and texts (by the resolved path) in one table.</summary>
		private ColumnIndex cache = new ColumnIndex();

		/// <summary>087's IncludeTag(ElementNode): file (or document), resolvelocal, language.</summary>
		public KeyValueElement(ParseNode node)
		{
			this.node = node;
			this.name = Descriptor.Y(node);
			this.baseDirectory = node.jvf.juw;
			DictionaryEnumerator attributes = node.X.C();
			bool resolveLocal = false;
			while (attributes.XtN())
			{
				AttributeEntry attribute = (AttributeEntry)attributes.XtX();
				string attrName = attribute.Y();
				string attrValue = attribute.q();
				if (attrName.ToLower().StartsWith("file") || attrName.ToLower().StartsWith("document"))
				{
					this.fileTemplate = new FormatString(attrValue, node);
				}
				else if (attrName.StartsWith("resolvelocal"))
				{
					if (attrValue.ToLower().Equals("true"))
					{
						resolveLocal = true;
					}
				}
				else if (attrName.StartsWith("language"))
				{
					this.language = attrValue;
				}
				else
				{
					throw new FormatterError(this.GetHandlerName(), "Unknown attribute " + attrName + ".", node);
				}
			}
			if (this.language != null)
			{
				if (this.fileTemplate == null || this.fileTemplate.ToString().Equals(""))
				{
					throw new FormatterError(this.GetHandlerName(), "The file to be included must be specified when language is set.", node);
				}
			}
			if (resolveLocal && this.language == null && this.fileTemplate != null)
			{
				this.LoadInclude(null, this.fileTemplate.ToString(), true);
			}
		}

		/// <summary>087's Evaluate: a language include is text for its script, not run here.</summary>
		public void HandleQuery(ExecutionContext context)
		{
			if (this.language != null)
			{
				return;
			}
			context.xj(this.node.L);
			context.p(this);
			try
			{
				RenderInclude(this, context);
			}
			catch (ProviderException ex)
			{
				context.D(this, ex);
				throw;
			}
			finally
			{
				context.C(this);
			}
		}

		/// <summary>087's RenderInclude: the included script runs with its root on the include stack, deeper than 200 refused.</summary>
		private static void RenderInclude(KeyValueElement include, ExecutionContext context)
		{
			MirorelScriptRunner loader = include.LoadInclude(context, include.fileTemplate.Render(context), false);
			if (loader != null)
			{
				System.Collections.ArrayList includes = context.pp().IncludeStack;
				if (includes.Count > 200)
				{
					throw new FormatterError(include.GetHandlerName(), "Unable to include file because scripts circular references.", include.node);
				}
				includes.Add(loader.GetRecordInfo());
				try
				{
					loader.BindRecord(context);
				}
				finally
				{
					includes.RemoveAt(includes.Count - 1);
				}
			}
		}

		/// <summary>087's GetLanguage (ScriptElement keeps a language include's text under it).</summary>
		public string b()
		{
			return this.language;
		}

		/// <summary>087's ReadContent: the file's text, read once (ScriptElement adds it to the script's code in that language).</summary>
		public string f()
		{
			string path = AttributeKeys.ResolveRelativePath(null, this.baseDirectory, this.fileTemplate.ToString());
			if (this.cache.ContainsKey(path))
			{
				return (string)this.cache.T(path);
			}
			string content = null;
			try
			{
				content = AttributeKeys.o(null, path, false);
			}
			catch (ProviderException ex)
			{
				throw new FormatterError(this.GetHandlerName(), "Unable to read the file specified in include." + ErrorFormatter.a(ex), this.node);
			}
			this.cache.Y(path, content);
			return content;
		}

		/// <summary>087's LoadInclude: the script of a path parsed once and kept under the path as given; none for a blank path.</summary>
		private MirorelScriptRunner LoadInclude(ExecutionContext context, string path, bool resolveLocal)
		{
			try
			{
				string cacheKey = path;
				if (this.cache.ContainsKey(cacheKey))
				{
					return (MirorelScriptRunner)this.cache.T(cacheKey);
				}
				if (path != null && !path.Equals(""))
				{
					string baseDir = this.baseDirectory;
					if (path.StartsWith("compiled://"))
					{
						path = path.Substring("compiled://".Length);
					}
					if (path.IndexOf('~') != -1 || baseDir != null)
					{
						path = AttributeKeys.ResolveRelativePath(context, baseDir, path);
					}
					string directory = System.IO.Path.GetDirectoryName(path);
					if (!string.IsNullOrEmpty(directory))
					{
						directory = System.IO.Path.GetFullPath(directory);
					}
					if (resolveLocal)
					{
						directory = baseDir;
					}
					MirorelScriptRunner runner = new MirorelScriptRunner(path, directory);
					runner.ParseFile();
					if (this.node != null)
					{
						this.node.x(runner.Document);
					}
					this.cache.Y(cacheKey, runner);
					return runner;
				}
			}
			catch (System.Exception ex)
			{
				throw new FormatterError(this.GetHandlerName(), "Could not include file " + path + ". " + ErrorFormatter.a(ex), this.node);
			}
			return null;
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		/// <summary>087's WriteTo: the include as a call of MIRORELIncludeKeyWord.Exec.</summary>
		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				CodeEmitter2 writer = (CodeEmitter2)emitter;
				if (this.node != null)
				{
					writer.g(this.node).b();
				}
				writer.E("MIRORELIncludeKeyWord").E(".Exec(");
				writer.a("MIRORELIncludeKeyWord", this.GetHandlerName(), this.fileTemplate, this.language, "getWorkingDirectory()").E(", ");
				writer.h().E(")").E();
				return;
			}
			emitter.p(this.GetHandlerName());
		}
	}

	internal static partial class AttributeKeys
	{
		/// <summary>
		/// A path made full against a folder unless it is rooted (KeyValueElement; 087's MirorelUtils.ResolveRelativePath): null
		/// for none, the folder for an empty one; a "~" path is under the options' data folder (G, 087's DefaultDirectory, which
		/// DataAccessBase2 sets to the connection's location). 087's host branch ("~" mapped by the web host) has no host here.
		/// </summary>
		public static string ResolveRelativePath(ExecutionContext context, string folder, string path)
		{
			if (path == null)
			{
				return null;
			}
			if (path.Length == 0)
			{
				return folder;
			}
			if (path[0] == '~' && context != null)
			{
				if (path.Length <= 1)
				{
					return context.pp().G;
				}
				return ResolveRelativePath(context, context.pp().G, path.Replace("~/", ""));
			}
			if (!System.IO.Path.IsPathRooted(path) && !o(folder))
			{
				return System.IO.Path.Combine(folder, path);
			}
			return path;
		}
	}

	internal sealed partial class ExecutionFlags
	{
		/// <summary>The roots of the scripts being included, innermost last (KeyValueElement; 087's ResourceSettings.IncludeStack, Segments).</summary>
		public System.Collections.ArrayList IncludeStack = new System.Collections.ArrayList();
	}
}
