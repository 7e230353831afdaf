/*
 * Implements a cache keyword attached to a script element. The constructor reads the element's
 * attributes into templates and settings, and rejects unknown or inconsistent ones. At request
 * time, ProcessRequest either builds an in-memory key from the host URL and the key template, or
 * resolves a cache file and asks IsCacheValid whether it can be replayed. A valid file is either
 * fed through a FeedParser or copied byte for byte to the stored stream; on a miss in raw mode, a
 * tee stream sends the script's output to both the response and the file. CloseCacheWriter must
 * run after the script to flush that file, and IsOutputWritten reports whether cached contents
 * were already delivered.
 */
using System;
using System.IO;
namespace SqlFunctions
{
	/// <summary>
	/// A MIRORELRootKeyWord that represents a script whose results will be cached, or buffered
	/// after the first time the script is run.
	/// </summary>
	internal sealed class CacheElement : BaseTag
	{ void BaseTag.WN(RequestContext context) { this.ProcessRequest(context); } void BaseTag.WU(CodeBuilder builder) { this.Accept(builder); }
		/// <summary>
		/// Key that Descriptor gives for the wrapped node; it is the name used in every error this
		/// class raises.
		/// </summary>
		private string elementName;
		/// <summary>
		/// Set only when ProcessRequest opens a new cache file on a miss; CloseCacheWriter acts
		/// only when it is non-null.
		/// </summary>
		private CacheTeeStream cacheFileWriter;
		private FormatTemplate fileNameExpression;
		private FormatTemplate dependencyExpression;
		private FormatTemplate recurseDependencyExpression;
		private FormatTemplate keyExpression;
		private FormatTemplate updateExpression;
		/// <summary>
		/// Resolved path of the cache file, filled in only on the file branch of ProcessRequest.
		/// </summary>
		private string cacheFileName;
		private string scriptName;
		/// <summary>
		/// Host URL, an underscore, then the evaluated key template, so a key "feed" on host "site"
		/// becomes "site_feed".
		/// </summary>
		private string cacheKey;
		private ElementNode MIRORELScriptBlock;
		/// <summary>
		/// Becomes true once cached contents have been replayed or revalidation is needed;
		/// IsOutputWritten returns it.
		/// </summary>
		private bool cacheCompleted;
		/// <summary>
		/// The format attribute accepts only "rss", which maps to 0.
		/// </summary>
		private int cacheType;
		/// <summary>
		/// Source script path; its extension selects raw mode, and its modification time is
		/// compared with the cache file's.
		/// </summary>
		private string cacheEncoding;
		private string priority = "default";
		// Cache Config
		internal long DurationMinutes = -1;
		/// <summary>
		/// True parses the cache file as a feed on a hit; false copies raw bytes and, on a miss,
		/// tees output into the file.
		/// </summary>
		public bool WriteOutput = true;
		public CacheElement(ElementNode MIRORELScriptBlock)
		{
			this.MIRORELScriptBlock = MIRORELScriptBlock;
			elementName = Descriptor.GetKeyFor(MIRORELScriptBlock);
			cacheEncoding = MIRORELScriptBlock.edb.A;
			KeywordFactory.CreateKeyword(MIRORELScriptBlock.a());
			// The node returned by a() must match the script keyword, otherwise construction fails
			// with an error naming both.
			if (!ScriptBlock.ScriptKeyword.Matches(MIRORELScriptBlock.a().n()))
			{
				throw new ScriptException(elementName, "Only results of a script can be cached, " + elementName + " cannot be a child of " + MIRORELScriptBlock.a().T() + ".", MIRORELScriptBlock);
			}
			int c = 0;
			ItemEnumerator iterator = MIRORELScriptBlock.ecv.k();
			// Each attribute must match one known key; anything else aborts construction, and
			// "recursedep" matches any key that starts with it.
			while (iterator.lA())
			{
				ConfigAttribute kwArg = (ConfigAttribute)iterator.lV();
				string key = kwArg.f();
				string value = kwArg.k();
				// Duration
				if (key.Equals("duration"))
				{
					try
					{
						// A non-numeric value such as "ten" is rejected with a message explaining
						// that minutes are expected.
						this.DurationMinutes = int.Parse(value);
					}
					catch (Exception e)
					{
						throw new ScriptException(elementName, "Duration is specifed as number of minutes a feed may be cached before it is refreshed, '" + value + "' does not represent minutes.", MIRORELScriptBlock);
					}
				}
				else if (key.Equals("file"))
				{
					fileNameExpression = new FormatTemplate(value, MIRORELScriptBlock);
				}
				else if (key.Equals("key"))
				{
					keyExpression = new FormatTemplate(value, MIRORELScriptBlock);
				}
				else if (key.Equals("update"))
				{
					updateExpression = new FormatTemplate(value, MIRORELScriptBlock);
				}
				else if (key.Equals("priority"))
				{
					// Lower-casing lets "High" pass the check and be stored as "high".
					value = value.ToLower();
					if (!value.Equals("low") && !value.Equals("belownormal") && !value.Equals("normal") && !value.Equals("abovenormal") && !value.Equals("high") && !value.Equals("notremoveable"))
					{
						throw new ScriptException(elementName, "Cache priority must be one of the following: Low, BelowNormal, Normal, AboveNormal, High, NotRemovable.", MIRORELScriptBlock);
					}
					this.priority = value;
				}
				else if (key.Equals("dependency"))
				{
					dependencyExpression = new FormatTemplate(value, MIRORELScriptBlock);
				}
				else if (key.StartsWith("recursedep"))
				{
					recurseDependencyExpression = new FormatTemplate(value, MIRORELScriptBlock);
				}
				else if (key.Equals("format"))
				{
					// Verify correct format
					value = value.ToLower();
					if (value.Equals("rss"))
					{
						cacheType = 0;
					}
					else
					{
						throw new ScriptException(elementName, "Format must be one of the following: Rss.", MIRORELScriptBlock);
					}
				}
				else if (key.Equals("table"))
				{
					scriptName = value;
				}
				else
				{
					throw new ScriptException(elementName, "Unknown attribute " + key + ".", MIRORELScriptBlock);
				}
				c++;
			}
			// Sanity Checks
			if (this.DurationMinutes == -1 && dependencyExpression == null && fileNameExpression != null)
			{
				throw new ScriptException(GetElementName(), "The 'duration' (in minutes) or dependency must be specified to use the file cache.", MIRORELScriptBlock);
			}
			// If both file and key are given, ProcessRequest uses the key branch.
			if (fileNameExpression == null && keyExpression == null)
			{
				throw new ScriptException(GetElementName(), "Either a file or a key must be specified to cache contents.", MIRORELScriptBlock);
			}
		}
		public void TouchCacheFile(RequestContext context, ObjectList items)
		{
			if (!cacheCompleted)
			{
				if (cacheFileName != null || cacheKey != null)
				{
					try
					{
					}
					catch (Exception e2)
					{
					}
				}
			}
		}
		private void CheckMemoryCache(RequestContext context)
		{
			object data = null;
		}
		public void ProcessRequest(RequestContext context)
		{
			// Check to see if we should use the cache by comparing last modified time of the source file to the cache.
			if (cacheEncoding != null)
			{
				// Will use raw writer 
				if (cacheEncoding.EndsWith(".rst") || cacheEncoding.EndsWith(".aspx"))
				{
					// Raw copy mode is chosen only when the source is .rst or .aspx and a stored
					// stream exists.
					if (context.GetStoredStream() != null)
					{
						WriteOutput = false;
					}
				}
			}
			if (keyExpression != null)
			{
				// The host prefix keeps equal keys on different hosts apart.
				cacheKey = MirorelUtils.GetCurrentHostUrl() + "_" + keyExpression.Evaluate(context);
				// Check in memory cache
				CheckMemoryCache(context);
			}
			else
			{
				string fileName = fileNameExpression.Evaluate(context);
				cacheFileName = MirorelUtils.ResolvePath(context, fileName);
				IFileService vfs = (IFileService)context.GetService("file.service");
				// One-element array that lets IsCacheValid hand the cache file's time back to the
				// caller.
				long[] cacheTime = new long[1];
				if (IsCacheValid(context, cacheTime, vfs))
				{
					// Checked out, just display it.
					if (IsCacheCurrent(context, fileName, cacheTime[0]))
					{
						if (WriteOutput)
						{
							ParseCacheFile(context, vfs);
						}
						else
						{
							CopyCacheToOutput(context, vfs);
						}
						return;
					}
					else
					{
						// Need to to revaldate, don't buffer.
						cacheCompleted = true;
						return;
					}
				}
				else
				{
					// Not cached, fetch, parse, buffer contents of result.
					if (!WriteOutput)
					{
						try
						{
							FileCacheStream ws = new FileCacheStream(cacheFileName, context);
							// The tee writes to the stored stream and the cache file together, and
							// replaces the request stream so the script's later output flows
							// through it.
							CacheTeeStream teeWriter = new CacheTeeStream(context.GetStoredStream(), ws, context);
							cacheFileWriter = teeWriter;
							context.SetRequestStream(teeWriter);
						}
						catch (Exception e)
						{
							// Failure only logs, leaving cacheFileWriter null, so the request
							// continues without caching.
							context.contextCache.i("Could not open the cache file " + cacheFileName + ".", e);
						}
					}
				}
			}
		}
		private bool IsCacheValid(RequestContext context, long[] cacheTime, IFileService vfs)
		{
			if (updateExpression != null)
			{
				if (StringHelper.n(updateExpression.Evaluate(context), "true"))
				{
					return false;
				}
			}
			// Open file, check last time it was modified
			try
			{
				cacheTime[0] = vfs.US(this.cacheFileName);
			}
			catch (Exception e)
			{
				// Any exception while reading the cache file's time makes the cache invalid
				// instead of failing the request.
				return false;
			}
			// If the script file is not older than the cached file, the cache needs refreshing
			FileEntry scriptFile = new FileEntry(cacheEncoding);
			// Equal times count as stale: a script and a cache both stamped 5000 ms force a
			// refresh.
			if (scriptFile.LastModifiedUnixMillis() >= cacheTime[0])
			{
				return false;
			}
			if (dependencyExpression != null)
			{
				string dependencyString = dependencyExpression.Evaluate(context);
				if (StringUtil2.ge(dependencyString))
				{
					throw new ProviderException(GetElementName(), "The dependency list should not be empty.");
				}
				// Recursion is considered only when a recursedep template exists.
				bool recurse = recurseDependencyExpression != null && StringUtil2.cc(recurseDependencyExpression.Evaluate(context), false);
				// When a dependency is set, it replaces the duration check entirely.
				return !HasChangedDependency(cacheTime[0], dependencyString, recurse, vfs);
			}
			else
			{
				// Base on duration
				if (cacheTime[0] <= SystemHelpers.NowUnixMillis())
				{
					// Duration 10 gives 600000 ms, so a cache written 599999 ms ago is valid and
					// one written 600000 ms ago is not.
					return (SystemHelpers.NowUnixMillis() - cacheTime[0]) < this.DurationMinutes * 60 * 1000;
				}
				else
				{
					// A cache file stamped later than the current time is treated as invalid.
					return false;
				}
			}
		}
		private bool HasChangedDependency(long cacheFileTime, string dependString, bool recurse, IFileService vfs)
		{
			// "a.xml, b.xml" splits into two trimmed entries; the first one that has changed ends
			// the scan with true.
			ObjectList dependencies = MirorelUtils.SplitTrimmed(dependString, ",");
			for (int i = 0; i < dependencies.GetCount(); i++)
			{
				string scriptWatchFile = (string)dependencies.GetAt(i);
				// Open file, check last time it was modified
				try
				{
					// Directory-capable services can scan folders; a plain service compares one
					// time per entry and cannot recurse.
					if (vfs is IDirectoryFileService)
					{
						if (HasChangedInDirectory(cacheFileTime, scriptWatchFile, recurse, (IDirectoryFileService)vfs))
						{
							return true;
						}
					}
					else
					{
						if (recurse)
						{
							throw new ProviderException(GetElementName(), "File service does not support Recurse Dependency mode. " + vfs.ToString());
						}
						else
						{
							if (vfs.US(scriptWatchFile) > cacheFileTime)
							{
								return true;
							}
						}
					}
				}
				catch (Exception e)
				{
					// Every failure, including the recurse rejection above, is rewrapped with the
					// dependency's name, so a dependency that cannot be checked fails the request.
					throw new ProviderException(GetElementName(), "Could not check the last modified time for the dependency: " + scriptWatchFile + ". The error was " + ExceptionFormatter.H(e));
				}
			}
			return false;
		}
		private bool HasChangedInDirectory(long cacheFileTime, string scriptWatchFile, bool recurse, IDirectoryFileService vfs)
		{
			// The path's own time is checked first, and a newer value returns without listing
			// anything.
			if (vfs.US(scriptWatchFile) > cacheFileTime)
			{
				return true;
			}
			else
			{
				// Directory
				if (StringUtil2.cF(vfs.KR(scriptWatchFile, ""), "dir"))
				{
					// Subdirectories are descended only when recurse is set; otherwise they are
					// skipped, while plain files are always compared.
					CacheEntryInfo[] contents = vfs.ListEntries(scriptWatchFile, "*", "");
					for (int j = 0; contents != null && j < contents.Length; j++)
					{
						string file = contents[j].FilePath;
						// Directory
						if (StringUtil2.cF(vfs.KR(file, ""), "dir"))
						{
							if (recurse)
							{
								if (HasChangedInDirectory(cacheFileTime, file, recurse, vfs))
								{
									return true;
								}
							}
						}
						else
						{
							if (vfs.US(file) > cacheFileTime)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		private void CopyCacheToOutput(RequestContext context, IFileService vfs)
		{
			DataStream reader = null;
			try
			{
				// A single 200 KB buffer is reused for every read, and the loop stops when O
				// returns -1.
				byte[] data = new byte[1024 * 200];
				reader = (DataStream)vfs.hl(this.cacheFileName, "r", false);
				int bytesRead = 0;
				while ((bytesRead = reader.O(data)) != -1)
				{
					context.GetStoredStream().e(data, 0, bytesRead);
				}
				// Set only after the whole loop finishes, so an exception part way through leaves
				// the flag false.
				cacheCompleted = true;
			}
			catch (Exception e)
			{
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.lI();
					}
					catch (Exception e)
					{
					}
				}
			}
		}
		private void ParseCacheFile(RequestContext context, IFileService vfs)
		{
			DataStream reader = null;
			FeedParser dw = new FeedParser(context);
			try
			{
				byte[] data = new byte[1024 * 200];
				reader = (DataStream)vfs.hl(this.cacheFileName, "r", false);
				int bytesRead = 0;
				while ((bytesRead = reader.O(data)) != -1)
				{
					// Each chunk is decoded and passed to the parser on its own, in read order.
					dw.Parse(ByteCodec.r(data, 0, bytesRead));
				}
				// As in CopyCacheToOutput, the flag is set only after every chunk has been parsed.
				cacheCompleted = true;
			}
			catch (Exception e)
			{
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.lI();
					}
					catch (Exception e)
					{
					}
				}
			}
		}
		private bool IsCacheCurrent(RequestContext context, string XmlCacheFileName, long refreshTime)
		{
			return true;
		}
		public bool IsOutputWritten()
		{
			return cacheCompleted;
		}
		public void CloseCacheWriter(RequestContext context, Exception error)
		{
			try
			{
				// The file is flushed only when the script ended without an error.
				if (cacheFileWriter != null && error == null)
				{
					// Flush
					cacheFileWriter.CloseCacheStream();
				}
			}
			catch (Exception e2)
			{
				context.contextCache.i("Could not write to the cache.", e2);
			}
		}
		public string GetElementName()
		{
			return elementName;
		}
		public void Accept(CodeBuilder scriptRemapper)
		{
			if (scriptRemapper is DefaultCodeBuilder)
			{
				// WriteCompiled always throws, so compiling this node directly with a
				// DefaultCodeBuilder fails; other builders are reported as unsupported.
				WriteCompiled((DefaultCodeBuilder)scriptRemapper);
				return;
			}
			scriptRemapper.Unsupported(GetElementName());
		}
		private void WriteCompiled(DefaultCodeBuilder icr)
		{
			throw new ProviderException(GetElementName(), "MIRORELCacheKeyWord only should be compiled via MIRORELRootKeyWord.");
		}
		public string ToKeywordText(CodeBuilder scriptRemapper)
		{
			if (scriptRemapper is DefaultCodeBuilder)
			{
				return BuildKeywordText((DefaultCodeBuilder)scriptRemapper);
			}
			scriptRemapper.Unsupported(GetElementName());
			return null;
		}
		private string BuildKeywordText(DefaultCodeBuilder icr)
		{
			if (MIRORELScriptBlock != null)
			{
				icr.WriteCommentRef(MIRORELScriptBlock).NewLine();
			}
			// Arguments follow a fixed order: name, duration, file, key, priority, dependency,
			// recursedep, format, table, update, then the literal "getFileBeingParsed()".
			string code = icr.DeclareVariable("MIRORELCacheKeyWord", new object[] { GetElementName(), DurationMinutes, fileNameExpression, keyExpression, priority, dependencyExpression, recurseDependencyExpression, cacheType, scriptName, updateExpression, "getFileBeingParsed()" });
			icr.EndStatement();
			return code;
		}
		public void SetSourcePath(string sourcePath)
		{
			// Replaces the path set from the node in the constructor; it affects both raw-mode
			// selection and the staleness comparison.
			cacheEncoding = sourcePath;
		}
		internal static KeywordDescriptor Descriptor = new KeywordDescriptor("cache", "mirorel:cache", "api:cache", "arc:cache", System.Array.Empty<string>());
	}
}
