/*
 * Builds the loader for an included script and runs it as a child of the calling context. The
 * constructor strips a scheme prefix, moves query parameters into loadParams and chooses a
 * FileInclude, MirorelScriptRunner or RichTemplate. Execute saves parts of the parent context in
 * fields, runs the loader in a sub-context and restores state in finally. Forward reads those
 * saved fields to handle each produced item and capture it for a read-through cache, so it can
 * only follow Execute.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;

    partial class IncludeBase : OperationHandler, ICompilable {
        public IncludeBase(ExecutionContext2 ctx, string path, string encoding) {
            bool isResource = false;
            bool isCompiled = false;
            bool isDatabase = false;
            bool isTemplate = false;
            if (path.StartsWith("resource://")) {
                library = StringHelper.S(path, "resource://".Length);
                isResource = true;
            }
            else if (path.StartsWith("jar://")) {
                library = StringHelper.S(path, "jar://".Length);
            }
            else if (path.StartsWith("compiled://")) {
                library = StringHelper.S(path, "compiled://".Length);
                isCompiled = true;
            }
            else if (path.StartsWith("database://")) {
                library = StringHelper.S(path, "database://".Length);
                isDatabase = true;
            }
            else if (path.StartsWith("template://")) {
                library = StringHelper.S(path, "template://".Length);
                isTemplate = true;
            }
            else {
                library = path;
            }
            fileName = ResourceHelper.ParseQueryString(library, loadParams);
            if (!isTemplate && fileName != null) {
                if (fileName.EndsWith(".xlsx") || fileName.EndsWith(".xltx")) {
                    isTemplate = true;
                }
            }
            if (isCompiled) {
                loader = new FileInclude(fileName, encoding);
                return;
            }
            else if (isDatabase) {
                loader = new MirorelScriptRunner(null);
                ((MirorelScriptRunner)loader).ParseSource(null, fileName, ResourceHelper.ExecuteDatabaseScript(ctx, library), null, null);
                return;
            }
            else if (isTemplate) {
                // Template bytes from ctx.S take priority; with them, the second constructor
                // argument is PathSeparatorHolder(fileName).V() instead of the encoding.
                BinaryValue template = ctx == null ? null : ctx.S(fileName);
                if (template != null) {
                    loader = new RichTemplate(fileName, new PathSeparatorHolder(fileName).V());
                    ((RichTemplate)loader).H(template);
                    return;
                }
                loader = new RichTemplate(fileName, encoding);
                ((RichTemplate)loader).H();
                return;
            }
            else if (!isResource) {
                // For other paths the checks run in order: script text from ctx.u, then
                // PathSeparatorHolder.r(), then a compiled class for which ctx.k().hv returns a
                // value, and finally parsing the file. The first that applies picks the loader.
                string scriptText = ctx == null ? null : ctx.u(fileName);
                if (scriptText != null) {
                    string basePath = new PathSeparatorHolder(fileName).V();
                    loader = new MirorelScriptRunner(null);
                    ((MirorelScriptRunner)loader).ParseSource(basePath, fileName, scriptText, null, null);
                    return;
                }
                if (new PathSeparatorHolder(fileName).r()) {
                    loader = ResourceHelper.IsNullOrEmpty(encoding) ? new MirorelScriptRunner(fileName) : new MirorelScriptRunner(fileName, encoding);
                    ((MirorelScriptRunner)loader).ParseFile();
                    return;
                }
                string relativePath = ResourceHelper.GetRelativePath(fileName);
                if (ctx != null && ctx.k().hv(CodeBuilderBase.GetPackageFromPath(relativePath) + "." + CodeBuilderBase.GetClassName(relativePath), 5) != null) {
                    loader = new FileInclude(relativePath, encoding);
                    return;
                }
                loader = ResourceHelper.IsNullOrEmpty(encoding) ? new MirorelScriptRunner(fileName) : new MirorelScriptRunner(fileName, encoding);
                ((MirorelScriptRunner)loader).ParseFile();
                return;
            }
            loader = new MirorelScriptRunner(null);
            ((MirorelScriptRunner)loader).ParseSource(null, fileName, ResourceHelper.GetResourceText(fileName), null, null);
        }

        public IncludeBase(ExecutionContext2 ctx, string path) : this(ctx, path, null) { }

        /// <summary>
        /// Replaces loadParams with parameters parsed from library plus the suffix, so those set by
        /// the constructor are dropped; fileName and the loader stay as they were.
        /// </summary>
        public void SetSubPath(string path) {
            loadParams = new Item();
            ResourceHelper.ParseQueryString(library + path, loadParams);
        }

        public virtual void Execute(ExecutionContext2 ctx, bool hh) {
            EnsureResolved(ctx);
            BinaryValue tagList = null;
            BinaryValue targetList = null;
            backupIoData = ctx.cd();
            backupInput = ctx.x();
            currentFrame = ctx.q();
            backupData = ctx.Z();
            parentContext = ctx;
            // The k call on jrm.q is matched by the t call in finally, so it is undone even when
            // the loader throws.
            parentContext.jrm.q.k(loader.nyA());
            // With hh true the child receives the parent's O and cw(), and both are copied back
            // afterwards; otherwise the child gets null for both and the parent's values are
            // untouched.
            if (hh) {
                tagList = ctx.O;
                targetList = ctx.cw();
            }
            ExecutionContext2 subContext = parentContext.D(this, tagList, targetList);
            subContext.jrm = parentContext.jrm;
            // Only keys listed in jrm.jll that have a non-null value in the parent's r are copied
            // into the child's r.
            for (int i = 0; i < subContext.jrm.jll.D(); i++) {
                string key = (string)parentContext.jrm.jll.q(i);
                if (parentContext.r.k(key) != null) {
                    subContext.r.t(key, parentContext.r.k(key));
                }
            }
            // The child's _input gets loadParams and then the parent's saved input as parents, so
            // parameters from the include path are available alongside the inherited input.
            Item input = subContext.x("_input");
            input.AddParent(loadParams);
            input.AddParent(backupInput);
            subContext.cU();
            subContext.jrp = ctx.jrp;
            captured = new ItemList2();
            try {
                loader.nww(subContext);
                // CompleteWrite runs only when the loader returns normally and Forward captured
                // something.
                if (captured != null && captured.D() > 0) {
                    loader.nyA().H().CompleteWrite(ctx, captured);
                }
            }
            finally {
                if (rebindContext) {
                    parentContext.cT();
                }
                parentContext.jrm.q.t();
                if (hh) {
                    ctx.O = subContext.O;
                    ctx.EL(subContext.cw());
                }
            }
        }

        public virtual void Forward(ExecutionContext2 ctx, Item value) {
            // backupIoData is cleared, filled from value, given to the saved frame's fz and
            // cleared again, so each call passes exactly one item's attributes.
            backupIoData.RemoveAttributes(null);
            backupIoData.MergeFrom(value, false);
            Item data = ctx.j();
            Item dataPtr = ctx.Z();
            // The parent link is added only when ctx.j() and ctx.Z() are different objects, so
            // this call does not make an item its own parent.
            if ((object)data != (object)dataPtr) {
                data.AddParent(dataPtr);
            }
            parentContext.Eu(data);
            rebindContext = true;
            currentFrame.fz(parentContext, backupIoData);
            backupIoData.RemoveAttributes(null);
            if (loader.nyA() != null && loader.nyA().H() != null) {
                CacheElement mytrace = loader.nyA().H();
                // The first captured entry is a copy of the data saved by Execute, followed by one
                // copy per forwarded value, so three forwards give four entries.
                if (!mytrace.IsCompleted() && mytrace.readThrough) {
                    if (captured.D() == 0) {
                        captured.Add(Item.CloneItem(backupData, false));
                    }
                    captured.Add(Item.CloneItem(value, false));
                }
            }
        }

        public CacheInfo GetResultSet(ExecutionContext2 ctx) {
            EnsureResolved(ctx);
            return loader.nyA().g();
        }

        void EnsureResolved(ExecutionContext2 ctx) {
            if (loader is FileInclude) {
                FileInclude include = (FileInclude)loader;
                if (!include.IsResolved()) {
                    include.Resolve(ctx);
                }
            }
        }

        string fileName;

        string library = "";

        protected internal IScriptHandler loader;

        ICompilable currentFrame;

        ExecutionContext2 parentContext;

        Item backupData;

        Item backupInput;

        Item backupIoData;

        bool rebindContext;

        protected internal ItemList2 captured = new ItemList2();

        protected internal Item loadParams = new Item();
    }
}
