/*
 * Implements an include element of a script template. The constructor reads the element's
 * attributes (file or document, resolvelocal, language). At render time Evaluate calls
 * RenderInclude, which resolves the file template against the request, obtains a ContextLoader
 * through LoadInclude and executes it while its root sits on the include stack. LoadInclude and
 * ReadContent share one per-instance cache keyed by path. When language is set, rendering returns
 * at once, and GetLanguage and ReadContent expose the language and the raw file text instead.
 */
using SqlFunctions;
using System;
namespace SqlFunctions
{
	internal sealed class IncludeTag : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.Evaluate(context); } void BaseTag.WU(CodeBuilder builder) { this.WriteTo(builder); }
		private string tagName;
		private ElementNode element;
		private FormatTemplate fileTemplate;
		private string language;
		private string baseDirectory;
		/// <summary>
		/// Holds ContextLoader objects from LoadInclude, keyed by the unresolved path, and file
		/// text from ReadContent, keyed by the resolved path.
		/// </summary>
		private SynchronizedHashtable cache = new SynchronizedHashtable();
		public IncludeTag(ElementNode node)
		{
			this.element = node;
			this.tagName = Descriptor.GetKeyFor(node);
			this.baseDirectory = this.element.Document.BaseDirectory;
			ItemEnumerator enumerator = this.element.Attributes.CreateReader();
			bool resolveLocal = false;
			while (enumerator.HasNext())
			{
				ConfigAttribute attribute = (ConfigAttribute)enumerator.Next();
				string name = attribute.GetName();
				string value = attribute.GetValue();
				// Names are matched by prefix. "file" and "document" match in any case, so
				// "FileName" counts; "resolvelocal" and "language" must be lowercase, and any
				// other name aborts construction.
				if (name.ToLower().StartsWith("file") || name.ToLower().StartsWith("document"))
				{
					this.fileTemplate = new FormatTemplate(value, this.element);
				}
				else
				{
					if (name.StartsWith("resolvelocal"))
					{
						if (value.ToLower().Equals("true"))
						{
							resolveLocal = true;
						}
					}
					else
					{
						if (name.StartsWith("language"))
						{
							this.language = value;
						}
						else
						{
							throw new ScriptException(this.GetTagName(), "Unknown attribute " + name + ".", this.element);
						}
					}
				}
			}
			if (this.language != null)
			{
				// A language include is never rendered, so a missing or empty file is rejected
				// here, at construction.
				if (this.fileTemplate == null || this.fileTemplate.ToString().Equals(""))
				{
					throw new ScriptException(this.GetTagName(), "The file to be included must be specified when language is set.", this.element);
				}
			}
			// With resolvelocal, the include is loaded once with no request context and with the
			// directory forced to the base directory, and its root is stored on the element's
			// template.
			if (resolveLocal && this.language == null && this.fileTemplate != null)
			{
				ContextLoader loader = this.LoadInclude(null, this.fileTemplate.ToString(), true);
				if (loader != null)
				{
					this.element.GetTemplate().IncludeRoot = loader.GetRoot();
				}
			}
		}
		public void Evaluate(RequestContext context)
		{
			if (this.language != null)
			{
				return;
			}
			// Brackets rendering with enter and exit notifications. Exit runs even on failure, and
			// a ProviderException is reported through NotifyError before it is rethrown.
			context.SetStage(this.element.Line);
			context.NotifyEnter(this);
			try
			{
				RenderInclude(this, context);
			}
			catch (ProviderException ex)
			{
				context.NotifyError(this, ex);
				throw;
			}
			finally
			{
				context.NotifyExit(this);
			}
		}
		public static void RenderInclude(IncludeTag tag, RequestContext context)
		{
			if (tag.language != null)
			{
				return;
			}
			ContextLoader loader = tag.LoadInclude(context, tag.fileTemplate.Evaluate(context), false);
			if (loader != null)
			{
				// When the stack already holds more than 200 roots, the nesting is treated as
				// circular, such as a file that includes itself.
				if (context.options.IncludeStack.GetDepth() > 200)
				{
					throw new ScriptException(tag.GetTagName(), "Unable to include file because scripts circular references.", tag.element);
				}
				// Pushing before execution and popping in finally keeps the stack balanced even
				// when the included script throws.
				context.options.IncludeStack.Push(loader.GetRoot());
				try
				{
					loader.Execute(context);
				}
				finally
				{
					context.options.IncludeStack.Pop();
				}
			}
		}
		public string GetLanguage()
		{
			return this.language;
		}
		public string ReadContent()
		{
			// The path is resolved against the base directory with no context; a cached text for
			// that path is returned without reading the file again.
			string path = MirorelUtils.ResolveRelativePath(null, this.baseDirectory, this.fileTemplate.ToString());
			if (this.cache.ContainsKey(path))
			{
				return (string)this.cache.GetValue(path);
			}
			string content = null;
			try
			{
				content = MirorelUtils.ReadText(null, path);
			}
			catch (ProviderException ex)
			{
				throw new ScriptException(this.GetTagName(), "Unable to read the file specified in include." + ExceptionFormatter.Format(ex), this.element);
			}
			this.cache.Put(path, content);
			return content;
		}
		private ContextLoader LoadInclude(RequestContext context, string path, bool resolveLocal)
		{
			try
			{
				string originalPath = path;
				string cacheKey = path;
				// The cache key is the raw path, taken before any prefix stripping or resolution.
				if (this.cache.ContainsKey(cacheKey))
				{
					return (ContextLoader)this.cache.GetValue(cacheKey);
				}
				if (path != null && !path.Equals(""))
				{
					string baseDir = this.baseDirectory;
					if (path.StartsWith("compiled://"))
					{
						path = StringHelper.Substring(path, "compiled://".Length);
					}
					// A path with '~' is resolved through ResolvePath, and that result also
					// becomes originalPath. Otherwise the path is made relative to the base
					// directory when there is one, and originalPath keeps the unresolved text.
					if (path.IndexOf('~') != -1)
					{
						originalPath = path = MirorelUtils.ResolvePath(context, path);
					}
					else
					{
						if (baseDir != null)
						{
							path = MirorelUtils.ResolveRelativePath(context, baseDir, path);
						}
					}
					string fullPath = path;
					string directory = MirorelUtils.GetFullDirectory(path);
					if (resolveLocal)
					{
						directory = baseDir;
					}
					ContextLoader loader = null;
					// Lookup order: a local file first only when this flag is set, then a
					// resource, then a local file, and finally a new ScriptRunner run on the file.
					if (ResourceSettings.GetFlag(1))
					{
						loader = MirorelUtils.OpenLocalFile(context, fullPath, directory);
					}
					if (loader == null)
					{
						loader = MirorelUtils.TryLoadResource(context, path, this.baseDirectory, originalPath);
					}
					if (loader == null)
					{
						loader = MirorelUtils.OpenLocalFile(context, fullPath, directory);
					}
					if (loader == null)
					{
						ScriptRunner runner = new ScriptRunner(fullPath, directory);
						runner.Run();
						loader = runner;
					}
					// The root of a script run is grafted under this element and linked both ways.
					if (loader is ScriptRunner && this.element != null)
					{
						ElementNode root = ((ScriptRunner)loader).ScriptRootNode;
						this.element.AddChild(root);
						root.SetParent(this.element);
					}
					this.cache.Put(cacheKey, loader);
					return loader;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure, including a ScriptException, is wrapped with the path in the
				// message.
				throw new ScriptException(this.GetTagName(), "Could not include file " + path + ". " + ExceptionFormatter.Format(ex), this.element);
			}
			// Reached only for a null or empty path, so callers get no loader and skip execution.
			return null;
		}
		public string GetTagName()
		{
			return this.tagName;
		}
		public void WriteTo(CodeBuilder builder)
		{
			// Only DefaultCodeBuilder generates code; any other builder reports the tag as
			// unsupported.
			if (builder is DefaultCodeBuilder)
			{
				this.WriteInclude((DefaultCodeBuilder)builder);
				return;
			}
			builder.Unsupported(this.GetTagName());
		}
		private void WriteInclude(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteCommentRef(this.element).NewLine();
			}
			// Emits a statement that calls Exec with a new keyword object, built from the tag
			// name, file template, language and a working-directory expression, and with the
			// context.
			builder.Write("MIRORELIncludeKeyWord").Write(".Exec(");
			builder.WriteConstructor("MIRORELIncludeKeyWord", new object[]
			{
				this.GetTagName(),
				this.fileTemplate,
				this.language,
				"getWorkingDirectory()"
			}).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}
		/// <summary>
		/// The constructor uses GetKeyFor on this descriptor to get tagName.
		/// </summary>
		internal static KeywordDescriptor Descriptor = new KeywordDescriptor("include", "mirorel:include", "api:include", "arc:include", new string[]
		{
		});
	}
}
