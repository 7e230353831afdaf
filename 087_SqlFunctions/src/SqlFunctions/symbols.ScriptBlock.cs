/*
 * Parses a script keyword node, gathers its nested info, cache, restrict, finally, exception
 * handler, include and child script nodes, and then either runs it against a request or writes it
 * out as generated code. The constructor reads the attributes, and AddChild is fed each child node
 * to fill the per-block state. Run and the static ExecuteScript then check allow directives, the
 * request method and the operation filter before validating input and running either the child
 * tags or a handler named after the language. WriteCode emits the same structure through a
 * default, ASPX or JSP builder. A block with no info of its own whose only child node is another
 * ScriptBlock hands both running and code writing to that child.
 */
using System;

namespace SqlFunctions {
// KEYWORD

internal sealed partial class ScriptBlock : BaseTag, ICondition2 { void BaseTag.WN(RequestContext context) { this.Run(context); } void BaseTag.WU(CodeBuilder builder) { this.WriteCode(builder); }

  /// <summary>
  /// Lists the accepted spellings of this keyword; GetKeyFor or GetKeyForName picks the one stored
  /// in keywordName, which every error message and qualified key uses.
  /// </summary>
  internal static KeywordDescriptor ScriptKeyword =
          new KeywordDescriptor("script", "mirorel:script", "api:script", "arc:script");

  // instance variables
  private string keywordName;
  /// <summary>
  /// Holds at most one cache per block, since AddChild rejects a second one. When it is set,
  /// ExecuteScript lets it answer the request first and closes its writer after the body succeeds
  /// or fails.
  /// </summary>
  private CacheElement cache;  // this is the cache
  /// <summary>
  /// Source text from a js or python* attribute; when it is not empty it is used in place of the
  /// text of the block's print children for a custom language.
  /// </summary>
  private string inlineSource;
  /// <summary>
  /// Null for ordinary blocks, which run their child tags; any value sends execution to a handler
  /// named after it. A lang* attribute sets it to the given value, js sets it to "js", and a
  /// python* attribute sets it to the attribute name itself.
  /// </summary>
  public string Language;
  private ElementNode element;
  /// <summary>
  /// Lower-cased value of the method attribute. When set, ExecuteScript runs only if the request
  /// method matches one of its entries, and GetInfo collects these values from child blocks.
  /// </summary>
  private string methods = null;
  /// <summary>
  /// Only the first info child is kept. When none was given, ExecuteScript creates a default one
  /// and turns strict validation off at the same time.
  /// </summary>
  private CommandResult info = null;
  private FinallyElement finallyElement = null;

  // book keeping variables
  private string scriptPath = null;
  private string resourceName = null;

  // set on a method by method basis
  private SectionDelegate execDelegate = null;    // 'exec' delegate
  private SectionDelegate finallyDelegate = null;  // 'finally' delegate
  private ExceptionDelegate exceptionDelegate = null;  // 'exceptionhandler' delegate
  /// <summary>
  /// Tried in the order they were added by ProcessException; the first one that reports the
  /// exception as handled ends the search.
  /// </summary>
  private ObjectList exceptionHandlers = new ObjectList();  // exceptionhandler symbols vector
  /// <summary>
  /// Maps a language name to the joined content of IncludeTag children for that language;
  /// WriteExtraFields writes ancestor blocks' content ahead of this block's.
  /// </summary>
  private SynchronizedHashtable extraFields = new SynchronizedHashtable();  // extrafields symbols vector
  /// <summary>
  /// Stays true only when an info child was supplied; otherwise ExecuteScript clears it while
  /// creating the default info, and input validation is skipped.
  /// </summary>
  private bool strictValidation = true;
  /// <summary>
  /// With the default "*" the block runs for any operation; any other value must equal scriptPath,
  /// unless the node from element.a() carries the connector key.
  /// </summary>
  public string OperationFilter = "*";  // operation
  /// <summary>
  /// Nested ScriptBlocks added by AddChild. They are not run from here, but their methods values
  /// make up the method list of this block's info.
  /// </summary>
  public ObjectList ChildBlocks = new ObjectList();
      /// <summary>
      /// Restrict directives at nesting level 0. If this list has any entry, access is denied
      /// unless one of them authorizes the request.
      /// </summary>
      private ObjectList allowDirectives = new ObjectList();

      /// <summary>
      /// Builds a block without an element, so the keyword name comes from GetKeyForName instead of
      /// a node, and scriptPath stays null until SetScriptPath is called.
      /// </summary>
      public ScriptBlock() {
          keywordName = ScriptKeyword.GetKeyForName("");
      }

      public ScriptBlock(ElementNode node) {
          element = node;
          keywordName = ScriptKeyword.GetKeyFor(node);

          scriptPath = element.edb.A;
          // When element.a() returns a node, that node's keyword is created first so its eda can
          // be checked; this block is accepted only when that eda is a ScriptBlock, and otherwise
          // a ScriptException naming this keyword is thrown.
          if (element.a() != null) {
              // ensure that the parent is a RSD/RSC wrapper
              KeywordFactory.CreateKeyword(element.a());
              if (!(element.a().eda is ScriptBlock)) {
                  throw new ScriptException(GetName(),
                      GetName() + " can not be used here.", element);
                  }
              }

          int index = 0;
          ItemEnumerator attributes = element.ecv.k();
          // Attributes are handled in the order they appear, and an unrecognised name aborts
          // construction. Because js and python* set inlineSource and Language together, a lang
          // attribute that comes after them replaces Language but keeps the inline source.
          while (attributes.lA()) {
              ConfigAttribute attribute =
                (ConfigAttribute) attributes.lV();

              // get parameters
              string name = attribute.f();
              string value = attribute.k();

              // check key
              if (StringHelper.n(name, "method")) {
                  methods = value.ToLower();
              }
              else if (name.StartsWith("lang")) {
                  Language = value;
              }
              else if (name.Equals("js")) {
                  inlineSource = value;
                  Language = "js";
              }
              else if (name.StartsWith("python")) {
                  // For example, an attribute named python3 sets Language to "python3", which
                  // ExecuteScript later turns into the handler name "python3Execute".
                  inlineSource = value;
                  Language = name;
              }
              else if (StringHelper.n(name, "operation")) {
                  OperationFilter = value;
              }
              else {
                  throw new ScriptException(GetName(),
                      "Unknown attribute \"" + name + "\".", element);
                  }

              index++;
              }

          // move a cache of this script into the child scripts so the cache applies to them
              if (cache != null) {
                  index = 0;
                  for (; index < ChildBlocks.GetCount(); index++) {
                      ScriptBlock child =
                          (ScriptBlock) ChildBlocks.GetAt(index);
                      if (child.cache == null) {
                          child.cache = cache;
                          }
                      }

                  // zero it
                  if (index > 0) {
                      cache = null;
                      }
                  }
              }

      // adds a new Allow directive
      public bool AddAllowDirective(RestrictKeyword directive) {
          // Only directives at nesting level 0 are stored; the false return tells AddChild not to
          // pass the node on to element.i.
          if (directive.NestingLevel != 0) {
              return false;
              }

          allowDirectives.Append((object) directive);
          return true;
          }

      /// <summary>
      /// Tells the context about entry before running and about exit in every case. A
      /// ProviderException is also reported through NotifyError and then rethrown; other exceptions
      /// pass through with only the exit notice.
      /// </summary>
      public void Run(RequestContext context) {
          // a directly embedded script is run in place of this one
          ScriptBlock embedded = FindEmbeddedScript();
          // The handover happens before any notification, so the embedded child reports its own
          // enter and exit in place of this block.
          if (embedded != null) {
              embedded.Run(context);
              return;
              }

          context.SetStage(element.p);
          context.NotifyEnter((BaseTag) this);

          try {
              ExecuteScript(this, context);
              }
          catch (ProviderException ex) {
              context.NotifyError((BaseTag) this, ex);
              throw;
              }
          finally {
              context.NotifyExit((BaseTag) this);
              }
          }

      /// <summary>
      /// Works in a fixed order: fill in and register info, enforce allow directives, filter by
      /// request method, fill in the method list, apply the operation filter, and then either
      /// answer an info command or run the body between cache and finally handling. If the method
      /// check or the operation filter rejects the script, the method returns before the try block,
      /// so the body, the cache and ExecuteFinally are all skipped and no error is raised.
      /// </summary>
      public static void ExecuteScript(ScriptBlock script, RequestContext context) {
          //
          // BEGIN -- setup
          //
          if (script.info == null) {
              // No info child was given, so a default one is built from the name and the resolved
              // path, and input validation is switched off for this block.
              script.info = new CommandResult
                  (script.GetName(), MirorelUtils.GetResolvedFileName(script.scriptPath));
              script.info.eew = true;
              script.strictValidation = false;
              }

          if (script.info.eej == null || script.info.eej.Equals("")) {
              script.info.eej = MirorelUtils.GetResolvedFileName(script.scriptPath);
              }

          // The info is registered under the resolved path only if nothing is stored there yet, so
          // the first block handled for a file keeps the entry.
          if (context.options.C.GetValue(MirorelUtils.GetResolvedFileName(script.scriptPath)) == null) {
              context.options.C.Put
              (MirorelUtils.GetResolvedFileName(script.scriptPath), script.info);
              }

          bool allowed = true;  // the specified hosts are allowed
          bool allPublic = true;  // the host has overriden the global allowed hosts

          // With no directives every request is allowed; with any directive at all, one of them
          // has to authorize the request.
          if (script.allowDirectives.GetCount() > 0) {
              // there are allow directives
              allowed = false;
              }

          string authResult = "";

          // Just check the allow directives
          HttpContext httpContext;
          string requestMethod;
          ItemEnumerator directives = script.allowDirectives.CreateReader();
          RestrictKeyword directive;
          // Directives are tried in order, and the loop stops at the first one that authorizes.
          // authResult keeps the last non-blank result among those that refused before it, and
          // that text is appended to any denial message.
          while (directives.lA())
          {
              directive = (RestrictKeyword)directives.lV();
              if (directive.IsAuthorized(context))
              {
                  allowed = true;
                  break;
              }
              if (!MirorelUtils.IsBlank(directive.GetAuthResult()))
              {
                  authResult = directive.GetAuthResult();
              }
              if (!MirorelUtils.IsBlank(directive.GetAuthMessage()))
              {
                  directive.GetAuthMessage();
              }
          }

          // allPublic becomes false if any directive is not public, not just the one that matched.
          ItemEnumerator publicCheck = script.allowDirectives.CreateReader();
          while (publicCheck.lA()) {
              if (!((RestrictKeyword) publicCheck.lV()).IsPublic) {
                  allPublic = false;
                  break;
                  }
              }

          httpContext = HostLocator.GetCurrentHost();
          // Each branch here throws, so a denied request never reaches the body. Which exception
          // is thrown and which code is written depend on httpContext.a() and httpContext.V();
          // when httpContext or its E() is null, a plain ScriptException is thrown.
          if (!allowed) {
              if (httpContext != null && httpContext.E() != null) {
                      if (httpContext.a() == null || !httpContext.V()) {
                          // access to a RSD is denied
                          if (httpContext.E().d() < 400 || httpContext.E().d() == 401) {
                              // 418 is written only while E().d() is below 400 or equal to 401, so
                              // any other code of 400 or above is left as it is.
                              httpContext.E().p(418, "Access denied. " + authResult);
                              }

                          // Only this denial is wrapped in MirorelSilentException; the other two
                          // throw the ScriptException directly.
                          throw new MirorelSilentException(new ScriptException(KeywordDescriptor.QualifyKey(script.GetName(), "restrict"),
                              "Authentication is required for access to this resource. " + authResult, script.element));
                          }
                      else {
                          httpContext.E().p(403, "Forbidden.");
                          throw new ScriptException(KeywordDescriptor.QualifyKey(script.GetName(), "restrict"), "User [" +
                              (MirorelUtils.IsBlank(httpContext.a()) ? "No User" : httpContext.a()) + "] is not allowed to access to this resource. " + authResult, script.element);
                          }
                      }
                  else {
                      throw new ScriptException(KeywordDescriptor.QualifyKey
                          (script.GetName(), "restrict"), "This user is not allowed access to the requested resource." + authResult, script.element);
                      }
                  }

              // Reached only after access is allowed. When the requested file, lower-cased after
              // resolving, equals this script's resolved path, 401 is written and E().f() is
              // called, but this method carries on afterwards.
              if (!allPublic) {
                  // deny a direct request for a protected resource
                  string requestedFile = "";

                  if (httpContext != null && httpContext.F() != null) {
                      requestedFile = MirorelUtils.GetResolvedFileName(httpContext.F().i()).ToLower();

                      if (MirorelUtils.GetResolvedFileName(script.scriptPath.ToLower()).Equals(requestedFile)) {
                          httpContext.E().p(401, "Access denied");
                          httpContext.E().f
                              ();
                          }
                      }
                  }

          requestMethod = context.GetCurrentData().GetValue("");

          // if attribute 'method',
          // then the script executes depending
          // on the HTTP get/post/... method.
          //
          if (script.methods != null && requestMethod != null) {
              // Each entry is compared with the request method through StringUtil2.cF. If none
              // matches, the method returns before the try block, so neither the cache nor
              // ExecuteFinally is reached. A null requestMethod skips this check, and the script
              // runs.
              string[] allowedMethods = ByteCodec.c
                  (script.methods, ",", true, false);
              bool matched = false;
              for (int index = 0; index < allowedMethods.Length; index++) {
                  if (StringUtil2.cF(allowedMethods[index], requestMethod)) {
                      matched = true;
                      }
                  }

              if (!matched) {
                  return;
                  }
              }

          // if no info available
          // check to see if defined elsewhere
          if (StringUtil2.ge(script.info.s())) {
              // Builds the list from the children's methods joined by ", ": children with "get"
              // and "post" give "get, post", and a child whose methods is null or empty adds
              // nothing.
              string methodList = "";
              for (int index = 0; index < script.ChildBlocks.GetCount(); index++) {
                  ScriptBlock child =
                      (ScriptBlock) script.ChildBlocks.GetAt(index);
                  if (child.methods != null && !child.methods.Equals("")) {
                      if (!methodList.Equals("")) {
                          methodList += ", ";
                          }

                      methodList += child.methods;
                      }
                  }

              script.info.m(methodList);
              }

          // evaluate script only if the parent is the connector
          // or the operation matches the specified operation
          if (script.element == null ||
              script.element.a() == null ||
              script.element.a().T().Equals(KeywordDescriptor.QualifyKey
              (script.GetName(), "connector")) ||
              script.OperationFilter.Equals("*") ||
              script.scriptPath.Equals(script.OperationFilter)) {
              //
              // END -- setup
              //

              //
              // the command=info or command=iqy or command=wsdl bit
              //
              if (context.options.e != null && context.options.e.Equals("info")) {
                  // An info command only writes info output. It returns before the try block, so
                  // cache and finally handling are skipped; when info is null, the iqy and wsdl
                  // formats get a generic result and any other format throws.
                  if (script.info != null) {
                      script.info.b(context);
                      }
                  else {
                      string format = context.options.dzc;
                      if (format != null &&
                          (format.Equals("iqy") || format.Equals("wsdl"))) {
                          CommandResult result =
                              new CommandResult(script.GetName(), "rsbscript");
                          result.b(context);
                          }
                      else {
                          throw new ScriptException(script.GetName(),
                              "Info is not available for the called operation.", script.element);
                          }
                      }

                  // prevent reinfo
                  context.options.e = null;
                  return;
                  }

              try {
                  //
                  // BEGIN -- standard code evaluation (in between cache get/put)
                  //

                  // call cache if available
                  if (script.cache != null) {
                      // If the cache has already written the output, the body is skipped; the
                      // return sits inside the try, so ExecuteFinally still runs.
                      script.cache.ProcessRequest(context);
                      if (script.cache.IsOutputWritten()) {
                          return;
                          }
                      }

                  if (script.strictValidation) {
                      AttributeItem validated;
                      // Paths ending in .rsd or .rsc are validated with info.n, and any other path
                      // with info.r; the result is then added as a parent of the _input item.
                      if (script.scriptPath != null &&
                          (script.scriptPath.EndsWith(".rsd") ||
                              script.scriptPath.EndsWith(".rsc"))) {
                          validated = script.info.n
                              (context.GetCurrentInput(), context);
                          }
                      else {
                          validated = script.info.r(context.GetCurrentInput(), context);
                          }

                      AttributeItem input =
                          context.GetOrCreateInput("_input");
                      AttributeItem data = context.GetCurrentData();
                      // eeh and eei are read at the same index, so each prefix is paired with the
                      // uri at the same position.
                      for (int index = 0; index >= 0 && index < script.info.eeh.GetCount(); index++) {
                          string prefix = (string) script.info.eeh.GetAt(index);
                          string uri =
                              (string) script.info.eei.GetAt(index);
                          data.AddNamespace(prefix, uri);
                          }

                      // sanitize the input based on the input names of the script
                      if (context.GetOptions().c) {
                          // When GetOptions().c is set, the attributes and previous parents of
                          // _input are dropped first, leaving the validated item as its only
                          // parent.
                          input
                              .RemoveAttributes(null);
                          input
                              .ClearParents();
                          }

                      input.AddParent(validated);
                      // DATA IS AVAILABLE NOW
                      }

                  // normal check if there are no custom languages.
                  if (script.Language == null) {
                      // A BreakException ends the children quietly. A ProviderException is offered
                      // to ProcessException and rethrown if no handler takes it. Any other
                      // exception is wrapped as a "system" ProviderException, and the wrapper is
                      // what gets handled or thrown.
                      try {
                          script.ExecuteChildren(context);
                          }
                      catch (BreakException) {
                          // this is fine, just stop executing
                          }
                      catch (ProviderException ex) {
                          if (!script.ProcessException(ex, context)) {
                              throw;
                              }
                          }
                      catch (System.Exception ex) {
                          ProviderException wrapped = new ProviderException("system", ExceptionFormatter.H(ex));
                          if (!script.ProcessException(wrapped, context)) {
                              throw wrapped;
                              }
                          }
                      }
                  else {
                      // ensure that a language was specified
                      if (script.element == null) {
                          throw new ProviderException(script.GetName(), "Compiled script doesn't support language attribute.");
                          }

                      // check if this looks like a class name or a method
                      string handlerName = script.Language;
                      // A name without a dot gets "Execute" appended, so Language "js" calls the
                      // handler "jsExecute", while a dotted value such as "pkg.Run" is used as it
                      // is.
                      if (script.Language.IndexOf('.') == -1) {
                          handlerName = script.Language + "Execute";
                          }

                      TextBuilder source =
                          new TextBuilder();

                      // Include content goes first, with ancestors' content ahead of this block's,
                      // and the script text follows it.
                      script.WriteExtraFields(source, script.Language);

                      ObjectList children = script.element.w();

                      // Without inline source, each PrintKeyword child in document order is marked
                      // literal and its output text is read with a null context; other child nodes
                      // add nothing.
                      if (script.inlineSource == null || script.inlineSource.Equals("")) {
                          ItemEnumerator nodes = children.CreateReader();
                          while (nodes.lA()) {
                              ElementNode node =
                                  (ElementNode) nodes.lV();
                              if (node.eda is PrintKeyword) {
                                  PrintKeyword print =
                                      (PrintKeyword) node.eda;
                                  // include all programmatically nested scripts
                                  print.isLiteral = true;
                                  string text =
                                      PrintKeyword.GetOutputText(print,
                                          (RequestContext) null);
                                  source.oS(text);
                                  }
                              }
                          }
                      else {
                          source.oS(script.inlineSource);
                          }

                      // The handler receives the source under the block's keyword name, the
                      // _rsbfile value and, when info exists, the default prefix; the current data
                      // item is added as a parent of these parameters.
                      AttributeItem parameters = new AttributeItem();

                      parameters.ReplaceAttribute(script.GetName(), source.ToString());
                      parameters.ReplaceAttribute("_rsbfile", context.options.N);
                      if (script.info != null) {
                          parameters.ReplaceAttribute(KeywordDescriptor.QualifyKey
                              (script.GetName(), "defaultprefix"), script.info.f());
                          }

                      AttributeItem data = context.GetCurrentData();

                      parameters.AddParent(data);

                      context.ExecuteNamed(handlerName, (AttributeItem) null,
                      (IFeedBase) null,
                      (AttributeItem) null,
                      parameters);
                      }

                  // On success the cache writer is closed with a null exception; the catch below
                  // closes it with the failure and rethrows. Exceptions that ProcessException
                  // handled never reach that catch.
                  if (script.cache != null) {
                      script.cache.CloseCacheWriter(context, (System.Exception) null);
                      }
                  //
                  // END -- standard code evaluation (in between cache get/put)
                  //
                  }
              catch (System.Exception ex) {
                  if (script.cache != null) {
                      script.cache.CloseCacheWriter(context, ex);
                      }
                  throw;
                  }
              finally {
                  // Runs after the body, after a cache hit and after a failure, but never after
                  // the early returns before the try.
                  script.ExecuteFinally(context);
                  }
              }
          }

      /// <summary>
      /// An exec delegate replaces the walk over child nodes entirely. Otherwise the eda of each
      /// child node runs through WN in document order, nodes whose eda is null are skipped, and a
      /// block without an element runs nothing.
      /// </summary>
      protected internal void ExecuteChildren(RequestContext context) {
          //
          // exec() method override
          //
          if (execDelegate != null) {
              execDelegate.Invoke
                  (context);
              return;
              }

          if (element == null) {
              return;
              }

          ItemEnumerator children = element.w().CreateReader();
          while (children.lA()) {
              BaseTag tag;
              tag = (BaseTag)
                  ((ElementNode) children.lV()).eda;
              if (tag != null) {
                  tag.WN(context);
                  }
              }
          }

      /// <summary>
      /// A finally delegate takes precedence over a finally child; with neither, nothing runs.
      /// </summary>
      protected internal void ExecuteFinally(RequestContext context) {
          if (finallyDelegate != null) {
              finallyDelegate.Invoke(context);
              return;
              }

          if (finallyElement != null) {
              finallyElement.Execute(context);
              }
          }

      /// <summary>
      /// With an exception delegate, its result is returned and the in-script handlers are not
      /// consulted. Otherwise each handler receives the exception through X and runs through WN,
      /// and the loop stops at the first whose c() is true. With no handlers the result is false,
      /// so the caller rethrows.
      /// </summary>
      protected internal bool ProcessException(ProviderException exception, RequestContext context) {
          // if delegate
          if (exceptionDelegate != null) {
              return exceptionDelegate.Invoke(exception, context);
              }

          // else run the in-script handlers
          bool handled = false;
          for (int index = 0; index < exceptionHandlers.GetCount(); index++) {
              ExceptionHandler handler =
                  (ExceptionHandler) exceptionHandlers.GetAt(index);
              handler.X
                  (exception);
              handler.WN
                  (context);
              if (handled = handler.c()) {
                  break;
                  }
              }

          return handled;
          }

      /// <summary>
      /// Recurses upward while the eda of the node from element.a() is a ScriptBlock, so the
      /// outermost block's content for the language is written first. ExecuteScript throws before
      /// calling this when element is null.
      /// </summary>
      private void WriteExtraFields(TextBuilder source, string language) {
          if (element.a() != null) {
              ElementNode parent =
                  element.a();
              if (parent.eda != null &&
                  parent.eda is ScriptBlock) {
                  ((ScriptBlock) parent.eda).WriteExtraFields(source, language);
                  }
              }

          //
          // write out some extra fields if they exist
          //
          if (extraFields.GetValue(language) != null) {
              source.oS((string) extraFields.GetValue(language));
              }
          }

      /// <summary>
      /// A block with no cache whose single child node is a ScriptBlock returns that child's cache,
      /// repeating down the chain; a block without an element returns null.
      /// </summary>
      public CacheElement GetCache() {
          // if no cache on this node, search one back (short-circuit it)
          if (element == null) {
              return null;
              }

          ObjectList children = element.w();
          if (cache == null && children.GetCount() == 1 && ((ElementNode) children.GetAt(0)).eda is ScriptBlock) {
              // search one back for a cache
              return ((ScriptBlock) ((ElementNode) children.GetAt(0)).eda).GetCache();
              }

          return cache;
          }

      /// <summary>
      /// Hands off the same way as GetCache when info is null and the only child is a ScriptBlock.
      /// With info present, each call passes every child's non-empty methods and element to info.j
      /// and stores the joined list through info.m.
      /// </summary>
      public CommandResult GetInfo() {
          // if no info on this node, search one back (short-circuit it)
          if (element != null) {
              ObjectList children = element.w();

              if (info == null &&
                  children.GetCount() == 1 &&
                  ((ElementNode) children.GetAt(0)).eda is ScriptBlock) {
                  // search one back for info
                  return
                      ((ScriptBlock) ((ElementNode) children.GetAt(0)).eda).GetInfo();
                  }
              else if (info == null) {
                  return info;
                  }

              string methodList = "";
              for (int index = 0; index < ChildBlocks.GetCount(); index++) {
                  ScriptBlock child =
                      (ScriptBlock) ChildBlocks.GetAt(index);
                  if (child.methods != null && !child.methods.Equals("")) {
                      if (!methodList.Equals("")) {
                          methodList += ", ";
                          }

                      methodList += child.methods;
                      info.j(child.methods, child.element);
                      }
                  }

              info.m(methodList);
              }

          return info;
          }

      public string GetScriptPath() {
          return scriptPath;
          }

      /// <summary>
      /// Dispatches on the type of the child's eda; unknown types are ignored. Info, cache and
      /// finally may appear once each, and a second one throws. ExceptionHandler, info, cache and
      /// finally nodes are always passed to element.i, restrict nodes only when accepted, and
      /// ScriptBlock and IncludeTag nodes never.
      /// </summary>
      public void AddChild(ElementNode node) {
          if (node.eda is ExceptionHandler) {
              element.i(node);
              exceptionHandlers.Append(node.eda);
              }
          else if (node.eda is InfoCommand) {
              // info - only one
              if (info == null) {
                  info =
                      ((InfoCommand) node.eda).GetOutput();
                  // An info carrying eet or eeu adds a restrict directive built from them and the
                  // script location, so the allow checks in ExecuteScript also apply to it.
                  if (info != null && (!MirorelUtils.IsBlank(info.eet) || !MirorelUtils.IsBlank(info.eeu))) {
                      AddAllowDirective(new
                          RestrictKeyword(info.eet, info.eeu, GetScriptLocation()));
                      }
                  }
              else {
                  throw new ScriptException(GetName(), KeywordDescriptor.QualifyKey(GetName(), "info") + " can not be repeated within a " + GetName() + " section.", element);
                  }

              element.i(node);
              }
          else if (node.eda is ScriptBlock) {
              // script - many
              ScriptBlock child = (ScriptBlock) node.eda;
              ChildBlocks.Append((object) child);
              }
          else if (node.eda is CacheElement) {
              // cache - one
              if (cache == null) {
                  cache = (CacheElement) node.eda;
                  }
              else {
                  throw new ScriptException(GetName(), KeywordDescriptor.QualifyKey(GetName(), "cache") + " can not be repeated within a " + GetName() + " section.", element);
                  }

              element.i(node);
              }
          else if (node.eda is RestrictKeyword) {
              // add allow directive
              if (AddAllowDirective((RestrictKeyword) node.eda)) {
                  element.i(node);
                  }
              }
          else if (node.eda is FinallyElement) {
              // finally - one
              if (finallyElement == null) {
                  finallyElement =
                      (FinallyElement) node.eda;
                  }
              else {
                  throw new ScriptException(GetName(), KeywordDescriptor.QualifyKey(GetName(), "finally") + " can not be repeated within a " + GetName() + " section.", element);
                  }

              element.i(node);
              }
          else if (node.eda is IncludeTag) {
              // ExtraField
              IncludeTag include = (IncludeTag) node.eda;
              // Includes with no language or no content are dropped; several includes for the same
              // language are joined in the order they arrive.
              string language = include.GetLanguage();
              if (language != null) {
                  string content = include.ReadContent();
                  if (content != null) {
                      if (extraFields.ContainsKey(language)) {
                          extraFields.Put(language, (string) extraFields.GetValue(language) + content);
                          }
                      else {
                          extraFields.Put(language, content);
                          }
                      }
                  }
              }
          }

      /// <summary>
      /// Checks only one level down; each caller recurses through the returned block's own method.
      /// info must be null here, so a block that has its own info never hands off.
      /// </summary>
      private ScriptBlock FindEmbeddedScript() {
          // if no info on this node, search one back (short-circuit it)
          ObjectList children = element.w();
          if (info == null &&
              children.GetCount() == 1 &&
              ((ElementNode) children.GetAt(0)).eda is ScriptBlock) {
              return (ScriptBlock) ((ElementNode) children.GetAt(0)).eda;
              }

          return null;
          }

      public string GetName() {
          return keywordName;
          }

      /// <summary>
      /// Dispatches on the builder's runtime type; any other builder is reported through
      /// Unsupported with this keyword's name.
      /// </summary>
      public void WriteCode(CodeBuilder builder) {
          if (builder is DefaultCodeBuilder) {
              WriteDefaultCode((DefaultCodeBuilder) builder);
              }
          else if (builder is AspxCodeBuilder) {
              WriteAspxCode((AspxCodeBuilder) builder);
              }
          else if (builder is JspCodeBuilder) {
              WriteJspCode((JspCodeBuilder) builder);
              }
          else {
              builder.Unsupported
              (GetName());
              }
          }

      /// <summary>
      /// Writes the root variable first, then the exec, exception and finally parts, then the setup
      /// calls for file, directory, info, cache and allow directives, and the Exec call last, so
      /// all setup comes before it.
      /// </summary>
      private void WriteDefaultCode(DefaultCodeBuilder builder) {
          ScriptBlock embedded = FindEmbeddedScript();
          if (embedded != null) {
              embedded.WriteDefaultCode(builder);
              return;
              }

          builder.WriteComment(GetName

              ()).NewLine();
          string rootVariable = builder.DeclareVariable("MIRORELRootKeyWord", GetName(), methods, Language, inlineSource, OperationFilter);

          // When there is any content, the last character of the declaration is trimmed and each
          // of the three writers adds either a method or a null slot. With no content, the same
          // three slots are written as nulls directly.
          if (element.w().GetCount() > 0 || exceptionHandlers.GetCount() > 0 || finallyElement != null) {
              builder.TrimTail(1)
                  .Write("/*@*/) {/*@*/").NewLine().Indent();
              WriteJavaExecMethod(builder, true);
              WriteProcessException(builder, true);
              WriteJavaFinally(builder, true);
              builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
              }
          else {
              builder.TrimTail(1)
                  .Write("/*#, null, null, null#*/)");
              }

          builder.EndStatement();
          builder.Write
              (rootVariable).Write(".setFileBeingParsed(getFileBeingParsed())").EndStatement();

          builder.Write(rootVariable).Write(
              ".setWorkingDirectory(getWorkingDirectory())").EndStatement();

          if (GetInfo() != null) {
              WriteInfo(builder, rootVariable);
              }

          if (cache != null) {
              WriteCacheSetup(builder, rootVariable);
              }

          if (this.allowDirectives.GetCount() > 0) {
              WriteAllowDirectives(builder, rootVariable);
              }

          builder.WriteFormat
              ("MIRORELRootKeyWord.Exec({0}, {1})", rootVariable, builder.GetContextVariable()).EndStatement();
          }

      private void WriteAspxCode(AspxCodeBuilder builder) {
          // When StringUtil2.ge(methods) is false, the body is wrapped in an if that compares
          // Request.HttpMethod with each upper-cased entry, ignoring case; entries "get" and
          // "post" give two Equals tests joined by " || " on separate lines.
          if (!StringUtil2.ge(methods)) {
              string[] methodNames = StringHelper.j(methods, ",");
              if (methodNames != null && methodNames.Length != 0) {
                  builder.Write("if (");
                  for (int index = 0; index < methodNames.Length; index++) {
                      if (index > 0) {
                          builder.NewLine().Write(" || ");
                          }

                      builder.Write("Request.HttpMethod.Equals(\"" +
                          methodNames[index].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
                      }

                  builder.Write(") {").NewLine().Indent();
                  }
              }

          WriteCSharpBody(builder, true);
          if (!StringUtil2.ge(methods)) {
              builder.Outdent().Write("}").NewLine();
              }
          }

      /// <summary>
      /// Same shape as the ASPX version, but it tests request.getMethod() with equalsIgnoreCase.
      /// </summary>
      private void WriteJspCode(JspCodeBuilder builder) {
          if (!StringUtil2.ge(methods)) {
              string[] methodNames = StringHelper.j(methods, ",");
              if (methodNames != null && methodNames.Length != 0) {
                  builder.Write("if (");
                  for (int index = 0; index < methodNames.Length; index++) {
                      if (index > 0) {
                          builder.NewLine().Write(" || ");
                          }

                      builder.Write("request.getMethod().equalsIgnoreCase(\"" +
                          methodNames[index].ToUpper() + "\")");
                      }

                  builder.Write(") {").NewLine().Indent();
                  }
              }

          WriteJavaBody(builder, true);
          if (!StringUtil2.ge(methods)) {
              builder.Outdent().Write("}").NewLine();
              }
          }

      /// <summary>
      /// With asDelegate true, the method is written as a delegate argument with a fresh context
      /// variable, released after the closing brace; with false, it is written as an override. A
      /// block without child nodes writes only a null slot in delegate mode and nothing in override
      /// mode.
      /// </summary>
      public void WriteJavaExecMethod(DefaultCodeBuilder builder, bool asDelegate) {
          // procedure to find the first custom script
          ScriptBlock embedded = FindEmbeddedScript();

          if (embedded != null) {
              embedded.WriteJavaExecMethod
                  (builder, asDelegate);
              return;
              }

          // do our own things
          ObjectList children = element.w();
          if (children.GetCount() > 0) {
              if (asDelegate) {
                  builder.Write("/*#, delegate#*//*@*/");
                  }
              else {
                  builder.Write("/*#override#*/").NewLine();
                  }

              builder.Write("protected void exec");
              if (asDelegate) {
                  builder.Write("/*@*/");
                  builder.CreateContextVariable();
                  }

              builder.Write("(MIRORELIntContext ");
              builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();

              //
              // write out prevent csrf check
              //

              if (!asDelegate) {
                  // The CSRF check is written only in override mode, and only when info's
                  // PreventCSRF value, defaulting to "true", equals "true"; with no info the test
                  // sees "false" and nothing is written.
                  if (StringHelper.n(info != null ? info.f("PreventCSRF", "true") : "false", "true")) {
                      builder.Write("MIRORELHttpContext context = WebHttpContext.current();\n    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n      MIRORELHttpRequest request = context.getRequest();\n      if (request != null) {\n        if (checkIsCSRF(request.getHeaderValue(\"referer\"), request.getHeaderValue(\"host\"))) {\n          MIRORELHttpResponse response = context.getResponse();\n          if (response != null) {\n            response.setStatusCode(403);\n          }\n          return;\n        }\n      }\n    }");
                      builder.NewLine();
                      }
                  }

              //
              // write out embedded script
              //

              ItemEnumerator nodes = children.CreateReader();
              while (nodes.lA()) {
                  BaseTag tag =
                      (BaseTag)
                      ((ElementNode) nodes.lV()).eda;
                  if (tag != null) {
                      tag.WU(builder);
                      }
                  }

              builder.Outdent().Write("}").NewLine().NewLine();
              if (asDelegate) {
                  builder.ReleaseContextVariable();
                  }
              }
          else if (asDelegate) {
              builder.Write("/*#, null#*/");
              }
          }

      /// <summary>
      /// With inline true, only the children's code is written. With false, it is wrapped in an
      /// Execute call carrying the resolved script path and a delegate with a new context variable,
      /// which is released before the closing "})".
      /// </summary>
      public void WriteCSharpBody(AspxCodeBuilder builder, bool inline) {
          // procedure to find the first custom script
          ScriptBlock embedded = FindEmbeddedScript();
          if (embedded != null) {
              embedded.WriteCSharpBody(builder, inline);
              return;
              }

          if (!inline) {
              builder.Write(builder.GetContextVariable()).Write(".Execute(\"" +
                  MirorelUtils.GetResolvedFileName(scriptPath) + "\", delegate(MIRORELContext ").Write(builder.CreateContextVariable()).Write(") {").NewLine().Indent();
              }

          // do our own embedded script things
          ItemEnumerator nodes = element.w().CreateReader();
          while (nodes.lA()) {
              BaseTag tag = (BaseTag)
                  ((ElementNode) nodes.lV()).eda;
              if (tag != null) {
                  tag.WU(builder);
                  }
              }

          if (!inline) {
              builder.ReleaseContextVariable();
              builder.Outdent().Write("})").EndStatement
                  ();
              }
          }

      /// <summary>
      /// Java counterpart of WriteCSharpBody: when not inline, the children go inside an anonymous
      /// callback class, which needs two closing braces.
      /// </summary>
      public void WriteJavaBody(JspCodeBuilder builder, bool inline) {
          // procedure to find the first custom script
          ScriptBlock embedded = FindEmbeddedScript();

          if (embedded != null) {
              embedded.WriteJavaBody
                  (builder, inline);
              return;
              }

          if (!inline) {
              builder.Write(builder.GetContextVariable()).Write(".execute(\"" + MirorelUtils.GetResolvedFileName(scriptPath) + "\", new MIRORELCallback() {").NewLine().Indent();
              builder.Write("public void callback(MIRORELContext ").Write(builder.CreateContextVariable()).Write(") throws Exception {").NewLine().Indent();
              }

          // do our own embedded script things
          ItemEnumerator nodes = element.w().CreateReader();
          while (nodes.lA()) {
              BaseTag tag = (BaseTag)
                  ((ElementNode) nodes.lV()).eda;
              if (tag != null) {
                  tag.WU(builder);
                  }
              }

          if (!inline) {
              builder.ReleaseContextVariable();
              builder.Outdent().Write("}").NewLine();
              builder.Outdent().Write("})").EndStatement();
              }
          }

      /// <summary>
      /// Writes a processException method with fresh variables for the exception and a caughtEx
      /// flag that it returns at the end, and each handler writes its own code between the
      /// conditional markers. Both variables are released after the method body; a block without
      /// handlers writes a null slot in delegate mode.
      /// </summary>
      public void WriteProcessException(DefaultCodeBuilder builder, bool asDelegate) {
          // procedure to find the first custom script
          ScriptBlock embedded = FindEmbeddedScript();

          if (embedded != null) {
              embedded.WriteProcessException
                  (builder, asDelegate);
              return;
              }

          // do our own things
          if (exceptionHandlers.GetCount() > 0) {
              if (asDelegate) {
                  builder.Write("/*#, delegate#*//*@*/");
                  }
              else {
                  builder.Write("/*#override#*/").NewLine();
                  }

              builder.Write("protected boolean processException");
              if (asDelegate) {
                  builder.Write("/*@*/");
                  builder.CreateContextVariable();
                  }

              builder.Write("(MIRORELException " + builder.CreateVariable("exr") + ", MIRORELIntContext ");
              builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
              builder.Write("boolean ").Write(builder.CreateVariable("caughtEx")).Write(" = false").EndStatement();

              builder.Write("/*##if !OFFICE365#*/").NewLine();
              for (int index = 0; index < exceptionHandlers.GetCount(); index++) {
                  ExceptionHandler handler = (ExceptionHandler) exceptionHandlers.GetAt(index);
                  handler.WU(builder);
                  }

              builder.Write("/*##endif#*/").NewLine();
              builder.Write("return caughtEx").EndStatement();
              builder.Outdent().Write("}").NewLine().NewLine();
              builder.ReleaseVariable("caughtEx");
              builder.ReleaseVariable("exr");

              if (asDelegate) {
                  builder.ReleaseContextVariable();
                  }
              }
          else if (asDelegate) {
              builder.Write("/*#, null#*/");
              }
          }

      /// <summary>
      /// Same pattern for the finally child, whose Visit writes the method body.
      /// </summary>
      public void WriteJavaFinally(DefaultCodeBuilder builder, bool asDelegate) {
          // procedure to find the first custom script
          ScriptBlock embedded = FindEmbeddedScript();

          if (embedded != null) {
              embedded.WriteJavaFinally(builder, asDelegate);
              return;
              }

          // do our own things
          if (finallyElement != null) {
              if (asDelegate) {
                  builder.Write("/*#, delegate#*//*@*/");
                  }
              else {
                  builder.Write("/*#override#*/").NewLine();
                  }

              builder.Write("protected void execFinally");
              if (asDelegate) {
                  builder.Write("/*@*/");
                  builder.CreateContextVariable();
                  }

              builder.Write("(MIRORELIntContext ");
              builder.WriteContext().Write(") throws MIRORELException {").NewLine().Indent();
              finallyElement.Visit(builder);
              builder.Outdent().Write("}").NewLine().NewLine();

              if (asDelegate) {
                  builder.ReleaseContextVariable
                      ();
                  }
              }
          else if (asDelegate) {
              builder.Write("/*#, null#*/");
              }
          }

      /// <summary>
      /// The info is written as a declared object restored from info.G() through
      /// deserializeFromString, with default validation on and methods set from info.s(), and is
      /// then attached to the root variable.
      /// </summary>
      private void WriteInfo(DefaultCodeBuilder builder, string rootVariable) {
          if (GetInfo() != null) {
              string infoVariable = builder.DeclareVariable("MIRORELInfoImpl", new object[]{info.O(), info.a()});

              builder.EndStatement();
              builder.Write(infoVariable).Write(".setDefaultValidate(true)").EndStatement();
              builder.Write(infoVariable).Write(".deserializeFromString(")
                  .WriteQuoted(info.G()).Write(")").EndStatement();
                                  builder.Write(infoVariable).Write(".setMethods(")
                                      .WriteQuoted(info.s()).Write(")").EndStatement();
              builder
                  .WriteFormat("{0}.setInfo({1})", rootVariable, infoVariable).EndStatement();
              }
          }

      private void WriteCacheSetup(DefaultCodeBuilder builder, string rootVariable) {
          if (cache != null) {
              builder.WriteFormat
                  ("{0}.setCache({1})", rootVariable, cache.ToKeywordText(builder)).EndStatement();
              }
          }

      /// <summary>
      /// Writes one addAllowDirective call per stored directive, in the order they were added.
      /// </summary>
      private void WriteAllowDirectives(DefaultCodeBuilder builder, string rootVariable) {
          ItemEnumerator directives = allowDirectives.CreateReader();
          while (directives.lA()) {
              RestrictKeyword directive =
                  (RestrictKeyword) directives.lV();
              builder.WriteFormat("{0}.addAllowDirective({1})", rootVariable, directive.CompileInline(builder)).EndStatement();
              }
          }

      public void SetResourceName(string name) {
          resourceName = name;
          }

      public string GetScriptLocation() {
          return scriptPath;
          }

      /// <summary>
      /// The new path is also passed to the cache and to every allow directive, so they match this
      /// block's location.
      /// </summary>
      public void SetScriptPath(string path) {
          scriptPath = path;
          if (cache != null) {
              cache.SetSourcePath
                  (path);
              }

          if (this.allowDirectives != null) {
              for (int index = 0; index < this.allowDirectives.GetCount(); index++) {
                  ((RestrictKeyword) this.allowDirectives.Fetch(index)).SetScriptPath(path);
                  }
              }
          }
      }
}
