/*
 * Validates a cache element's attributes when it is built, then at run time either replays a
 * stored result or records the script's output into a cache file. Execute resolves the file and
 * asks IsCacheFresh, which weighs the update flag, the source URL's time, dependency times or a
 * minute window. A fresh file is copied straight to output or parsed as a feed, and completed is
 * set. A stale one, outside read-through mode, is recorded through a CacheTeeStream, whose cache
 * side OnFinished closes only after an error-free run. A key attribute skips the file path and
 * only forms cacheKey.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed partial class CacheElement : KeywordBase
	{
		private string elementName;
		/// <summary>
		/// Kept so OnFinished can close the cache side of the tee once the script ends.
		/// </summary>
		private CacheTeeStream teeStream;
		private ValueExpression file;
		private ValueExpression dependency;
		private ValueExpression recurseDependency;
		private ValueExpression key;
		private ValueExpression update;
		private string cacheFilePath;
		private string table;
		private string cacheKey;
		private ElementNode element;
		/// <summary>
		/// Set only after a cache file has been fully replayed or the cached result was rejected;
		/// callers read it through IsCompleted.
		/// </summary>
		private bool completed;
		private int format;
		private string sourceUrl;
		/// <summary>
		/// Minus one marks the duration as unset, so an explicit duration of -1 is treated the same
		/// as none by the file check at the end of the constructor.
		/// </summary>
		internal long durationMinutes = -1L;
		private string priority = "default";
		/// <summary>
		/// Execute clears this for .rst and .aspx sources. When it is false, a fresh cache is
		/// copied byte for byte instead of parsed, and a stale one is recorded through a tee.
		/// </summary>
		public bool readThrough = true;
		internal static KeywordInfo KeywordDefinition = new KeywordInfo("cache", "mirorel:cache", "api:cache", "arc:cache", new string[0]);
		public CacheElement(ElementNode element)
		{
			this.element = element;
			this.elementName = KeywordDefinition.r(element);
			this.sourceUrl = this.element.jps.K;
			ContextRegistry.E(this.element.H());
			// The element's parent must pass RootDirective.jtv.P, otherwise construction fails
			// before any attribute is read.
			if (!RootDirective.jtv.P(this.element.H().c()))
			{
				throw new ScriptException(this.elementName, "Only results of a script can be cached, " + this.elementName + " cannot be a child of " + this.element.H().r() + ".", this.element);
			}
			int count = 0;
			AttributeEnumerator attributes = this.element.jpm.j();
			while (attributes.nwb())
			{
				ScriptAttribute attribute = (ScriptAttribute)attributes.nwm();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				if (name.Equals("duration"))
				{
					try
					{
						// Parsed as an int, so "30" gives 30 minutes while "1.5" or "abc" fails
						// and is reported as a script error naming the value.
						this.durationMinutes = (long)int.Parse(value);
					}
					catch (Exception)
					{
						throw new ScriptException(this.elementName, "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", this.element);
					}
				}
				else
				{
					if (name.Equals("file"))
					{
						this.file = new ValueExpression(value, this.element);
					}
					else
					{
						if (name.Equals("key"))
						{
							this.key = new ValueExpression(value, this.element);
						}
						else
						{
							if (name.Equals("update"))
							{
								this.update = new ValueExpression(value, this.element);
							}
							else
							{
								if (name.Equals("priority"))
								{
									// Compared and stored in lower case, so "High" is accepted and
									// kept as "high".
									value = value.ToLower();
									if (!value.Equals("low") && !value.Equals("belownormal") && !value.Equals("normal") && !value.Equals("abovenormal") && !value.Equals("high") && !value.Equals("notremoveable"))
									{
										throw new ScriptException(this.elementName, "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", this.element);
									}
									this.priority = value;
								}
								else
								{
									if (name.Equals("dependency"))
									{
										this.dependency = new ValueExpression(value, this.element);
									}
									else
									{
										// StartsWith rather than Equals, so any attribute name
										// beginning with recursedep sets the recursive flag
										// expression.
										if (name.StartsWith("recursedep"))
										{
											this.recurseDependency = new ValueExpression(value, this.element);
										}
										else
										{
											if (name.Equals("format"))
											{
												value = value.ToLower();
												// Only rss is allowed, and it is stored as format 0.
												if (!value.Equals("rss"))
												{
													throw new ScriptException(this.elementName, "Format must be one of the following: Rss.", this.element);
												}
												this.format = 0;
											}
											else
											{
												if (name.Equals("table"))
												{
													this.table = value;
												}
												else
												{
													// Any other attribute name is rejected rather than
													// ignored.
													throw new ScriptException(this.elementName, "Unknown attribute " + name + ".", this.element);
												}
											}
										}
									}
								}
							}
						}
					}
				}
				count++;
			}
			// A file cache needs a duration or a dependency to judge freshness; a key-only cache
			// does not.
			if (this.durationMinutes == -1L && this.dependency == null && this.file != null)
			{
				throw new ScriptException(this.GetElementName(), "The 'duration' (in minutes) or dependency must be specified to use the file cache.", this.element);
			}
			if (this.file == null && this.key == null)
			{
				throw new ScriptException(this.GetElementName(), "Either a file or a key must be specified to cache contents.", this.element);
			}
		}
		public void CompleteWrite(ExecutionContext2 context, ItemList2 items)
		{
		}
		public void Execute(ExecutionContext2 context)
		{
			// For .rst and .aspx sources with a non-null context.cw(), results are cached as raw
			// bytes rather than re-parsed.
			if (this.sourceUrl != null && (this.sourceUrl.EndsWith(".rst") || this.sourceUrl.EndsWith(".aspx")) && context.cw() != null)
			{
				this.readThrough = false;
			}
			// A key cache only records cacheKey as the engine URL, an underscore and the key's
			// value, so the value abc ends in "_abc". No file work follows.
			if (this.key != null)
			{
				string keyValue = this.key.B(context);
				this.cacheKey = ResourceHelper.GetEngineUrl() + "_" + keyValue;
				return;
			}
			string text = this.file.B(context);
			this.cacheFilePath = ResourceHelper.ResolveFilePath(context, text);
			MIRORELFileService fileService = (MIRORELFileService)context.EA("file.service");
			// A one-slot array lets IsCacheFresh hand back the cache file's modification time for
			// ValidateCache.
			long[] lastModified = new long[1];
			if (this.IsCacheFresh(context, lastModified, fileService))
			{
				if (this.ValidateCache(context, text, lastModified[0]))
				{
					if (this.readThrough)
					{
						this.ParseCachedFeed(context, fileService);
						return;
					}
					this.CopyCacheToOutput(context, fileService);
					return;
				}
				else
				{
					this.completed = true;
					return;
				}
			}
			else
			{
				// When the cache is stale and this is not read-through, the value of context.cw()
				// and a new CacheFileWriter are joined in a tee registered with the context, so
				// output is both emitted and buffered. A failure to set this up is only logged,
				// and the script then runs uncached. Read-through mode records nothing here.
				if (!this.readThrough)
				{
					try
					{
						CacheFileWriter cacheWriter = new CacheFileWriter(this.cacheFilePath, context);
						CacheTeeStream outputStream = new CacheTeeStream(context.cw(), cacheWriter, context);
						this.teeStream = outputStream;
						context.EL(outputStream);
					}
					catch (Exception ex)
					{
						context.jrs.S("Could not open the cache file " + this.cacheFilePath + ".", ex);
					}
				}
				return;
			}
		}
		/// <summary>
		/// A false result means the cache must be rebuilt. An update value that StringHelper.i
		/// matches against "true" forces this regardless of file times.
		/// </summary>
		private bool IsCacheFresh(ExecutionContext2 context, long[] lastModified, MIRORELFileService fileService)
		{
			if (this.update != null && StringHelper.i(this.update.B(context), "true"))
			{
				return false;
			}
			try
			{
				lastModified[0] = fileService.GetLastModified(this.cacheFilePath);
			}
			catch (Exception)
			{
				return false;
			}
			PathSeparatorHolder source = new PathSeparatorHolder(this.sourceUrl);
			// The cache is stale if the source's time as given by t() is not older than the cache
			// file's.
			if (source.t() >= lastModified[0])
			{
				return false;
			}
			if (this.dependency != null)
			{
				string text = this.dependency.B(context);
				if (StringUtil2.Tk(text))
				{
					throw new MIRORELException(this.GetElementName(), "The dependency list should not be empty.");
				}
				// Recursion stays off unless the recursedep expression is present and
				// StringUtil2.kB reads its value as true, with false as the fallback.
				bool recurse = this.recurseDependency != null && StringUtil2.kB(this.recurseDependency.B(context), false);
				return !this.HasChangedDependency(lastModified[0], text, recurse, fileService);
			}
			else
			{
				// Without dependencies, freshness is a time window. A cache time ahead of
				// BufferCopy.V() is stale; otherwise the gap must be below minutes times 60000.
				// For duration 5 the limit is 300000, so a gap of 299999 is fresh and 300000 is
				// not.
				if (lastModified[0] <= BufferCopy.V())
				{
					return BufferCopy.V() - lastModified[0] < this.durationMinutes * 60L * 1000L;
				}
				return false;
			}
		}
		/// <summary>
		/// Returns true as soon as any comma-separated path is newer than since; later paths are
		/// not checked.
		/// </summary>
		private bool HasChangedDependency(long since, string dependencies, bool recurse, MIRORELFileService fileService)
		{
			ItemList2 paths = ResourceHelper.SplitList(dependencies, ",");
			for (int j = 0; j < paths.D(); j++)
			{
				string text = (string)paths.i(j);
				try
				{
					// Only an IFileService supports directory walking. A plain file service
					// compares each path's own time, and asking it to recurse is an error.
					if (fileService is IFileService)
					{
						if (this.HasChangedPath(since, text, recurse, (IFileService)fileService))
						{
							return true;
						}
					}
					else
					{
						if (recurse)
						{
							throw new MIRORELException(this.GetElementName(), "File service does not support Recurse Dependency mode. " + fileService.ToString());
						}
						if (fileService.GetLastModified(text) > since)
						{
							return true;
						}
					}
				}
				catch (Exception ex)
				{
					throw new MIRORELException(this.GetElementName(), "Could not check the last modified time for the dependency: " + text + ". The error was " + ErrorCodeException.MessageOf(ex));
				}
			}
			return false;
		}
		/// <summary>
		/// Checks the path itself first. When StringUtil2.ky matches its Ge result against "dir",
		/// each entry from Td is checked too: plain entries by their own time, and subdirectories
		/// by descending into them. A null listing counts as empty.
		/// </summary>
		private bool HasChangedPath(long since, string path, bool recurse, IFileService fileService)
		{
			if (fileService.GetLastModified(path) > since)
			{
				return true;
			}
			if (StringUtil2.ky(fileService.Ge(path, ""), "dir"))
			{
				FileEntry[] array = fileService.Td(path, "*", "");
				for (int j = 0; array != null && j < array.Length; j++)
				{
					string text = array[j].N;
					if (StringUtil2.ky(fileService.Ge(text, ""), "dir"))
					{
						// Without recurse, subdirectory entries are skipped entirely, and not even
						// their own time is compared.
						if (recurse && this.HasChangedPath(since, text, recurse, fileService))
						{
							return true;
						}
					}
					else
					{
						if (fileService.GetLastModified(text) > since)
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Streams the cache file to the output in 204800-byte chunks until the read returns -1.
		/// completed is set only after the last chunk, so a failure during open, read or write is
		/// swallowed and leaves it false. Close errors are ignored.
		/// </summary>
		private void CopyCacheToOutput(ExecutionContext2 context, MIRORELFileService fileService)
		{
			BinaryValue stream = null;
			try
			{
				byte[] array = new byte[204800];
				stream = (BinaryValue)fileService.Open(this.cacheFilePath, "r", false);
				int num;
				while ((num = stream.k(array)) != -1)
				{
					context.cw().k(array, 0, num);
				}
				this.completed = true;
				return;
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		/// <summary>
		/// Uses the same read loop as CopyCacheToOutput, but each chunk goes through
		/// StreamFactory.i into the FeedParser instead of the output.
		/// </summary>
		private void ParseCachedFeed(ExecutionContext2 context, MIRORELFileService fileService)
		{
			BinaryValue stream = null;
			FeedParser parser = new FeedParser(context);
			try
			{
				byte[] array = new byte[204800];
				stream = (BinaryValue)fileService.Open(this.cacheFilePath, "r", false);
				int num;
				while ((num = stream.k(array)) != -1)
				{
					parser.q(StreamFactory.i(array, 0, num));
				}
				this.completed = true;
				return;
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private bool ValidateCache(ExecutionContext2 context, string file, long lastModified)
		{
			return true;
		}
		public bool IsCompleted()
		{
			return this.completed;
		}
		/// <summary>
		/// The cache file is written only when the script finished without error, because
		/// CacheFileWriter holds everything in memory until Close. On error the buffered data is
		/// never written. Write failures are logged, not thrown.
		/// </summary>
		public void OnFinished(ExecutionContext2 context, Exception error)
		{
			try
			{
				if (this.teeStream != null && error == null)
				{
					this.teeStream.CloseCache();
				}
			}
			catch (Exception ex)
			{
				context.jrs.S("Could not write to the cache.", ex);
			}
		}
		public string GetElementName()
		{
			return this.elementName;
		}
		/// <summary>
		/// A direct compile is never allowed: a DefaultCodeBuilder reaches CompileDirect, which
		/// throws, and any other builder gets ThrowNotSupported.
		/// </summary>
		public void Accept(CodeBuilderBase builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.CompileDirect((DefaultCodeBuilder)builder);
				return;
			}
			builder.ThrowNotSupported(this.GetElementName());
		}
		private void CompileDirect(DefaultCodeBuilder builder)
		{
			throw new MIRORELException(this.GetElementName(), "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
		}
		public string CompileKeyword(CodeBuilderBase builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				return this.CompileDefault((DefaultCodeBuilder)builder);
			}
			builder.ThrowNotSupported(this.GetElementName());
			// Reached only if ThrowNotSupported returns.
			return null;
		}
		/// <summary>
		/// Emits a declaration of MIRORELCacheKeyWord from the parsed attributes in a fixed order,
		/// ending with the literal text "getFileBeingParsed()". Changing the order or count changes
		/// the emitted constructor call.
		/// </summary>
		private string CompileDefault(DefaultCodeBuilder builder)
		{
			if (this.element != null)
			{
				builder.WriteSourceComment(this.element).WriteIndent();
			}
			string result = builder.DeclareNew("MIRORELCacheKeyWord", new object[]
			{
				this.GetElementName(),
				this.durationMinutes,
				this.file,
				this.key,
				this.priority,
				this.dependency,
				this.recurseDependency,
				this.format,
				this.table,
				this.update,
				"getFileBeingParsed()"
			});
			builder.EndStatement();
			return result;
		}
		/// <summary>
		/// Replaces the URL taken from the element, which changes both the read-through choice in
		/// Execute and the source time compared in IsCacheFresh.
		/// </summary>
		public void SetSourceUrl(string url)
		{
			this.sourceUrl = url;
		}
	}
}
