/*
 * The operation object is looked up with ctx.EJ on first use and then kept, and cacheInfo is built
 * once from its Info(). Execute prepares the parameters and calls Invoke. When ctx.jrm.o is
 * "info", Invoke only lets cacheInfo handle the context; otherwise it wraps parameters, output and
 * local data for a ScriptContext and runs the operation through RunOperation. Forward passes each
 * item to the frame that Invoke saved.
 */
namespace OAuthClient {
    using MelmeTro;

    /// <summary>
    /// Runs one operation, given either by name (with a query string of parameters) or as an
    /// MIRORELOperation object.
    /// </summary>
    sealed partial class OperationCall : OperationHandler, ICompilable {
        public OperationCall(string name) {
            opName = name;
            // ParseQueryString puts the query parameters in paramsMirorelPath, and its return
            // value becomes baseName, which names the operation for EJ and for display.
            baseName = ResourceHelper.ParseQueryString(name, paramsMirorelPath);
            displayName = baseName;
        }

        public OperationCall(MIRORELOperation oper) {
            operation = oper;
            opName = null;
            baseName = ResourceHelper.GetOperationName(oper);
            displayName = "MIRORELOperation";
        }

        public CacheInfo GetResults(ExecutionContext2 ctx) {
            if (operation == null) {
                operation = ctx.EJ(baseName);
            }
            // cacheInfo is created only once, by whichever of GetResults or Invoke reaches it
            // first, and both then share the same object.
            if (cacheInfo == null) {
                cacheInfo = new CacheInfo(null, displayName);
                string info = operation.Info();
                if (info != null) {
                    cacheInfo.g(info);
                }
            }
            return cacheInfo;
        }

        public void SetSuffix(string path) {
            infoLibrary = path;
        }

        /// <summary>
        /// Starts from an empty parameter item. Parameters from opName plus the SetSuffix text are
        /// parsed on every call when the operation was given by name.
        /// </summary>
        public void Execute(ExecutionContext2 ctx, bool hh) {
            paramsMirorelPath = new Item();
            if (operation == null) {
                operation = ctx.EJ(baseName);
            }
            if (opName != null) {
                ResourceHelper.ParseQueryString(opName + infoLibrary, paramsMirorelPath);
            }
            Invoke(operation, ctx);
        }

        void RunOperation(MIRORELOperation top, ScriptContext ctx) {
            // When FeedUrls.E gives an index other than -1, the operation is not run. Instead a
            // copy of the input attributes goes to FeedUrls.P, and each item from FeedUrls.j is
            // copied to the output and pushed in turn.
            int feedIndex = FeedUrls.E(top);
            if (feedIndex != -1) {
                ItemWrapper inputData = new ItemWrapper(((ItemWrapper)ctx.GetInputItem()).GetRecord().CloneAttributes("*", true));
                FeedUrls.P(inputData, feedIndex);
                MIRORELItem[] mirorelItems = FeedUrls.j(feedIndex);
                for (int i = 0; i < mirorelItems.Length; i++) {
                    ctx.GetOutputItem().CopyFrom(mirorelItems[i]);
                    ctx.PushItem();
                }
                return;
            }
            top.Exec(ctx);
        }

        public void Invoke(MIRORELOperation op, ExecutionContext2 ctx) {
            if (cacheInfo == null) {
                cacheInfo = new CacheInfo(null, displayName);
                string info = op.Info();
                if (info != null) {
                    cacheInfo.g(info);
                }
            }
            if (ctx.jrm.o != null && ctx.jrm.o.Equals("info")) {
                cacheInfo.P(ctx);
                return;
            }
            // The context input becomes a parent of the parameters before cacheInfo.H builds the
            // real ones; when cacheInfo.h is false, the raw parameters also become a parent of
            // that result.
            paramsMirorelPath.AddParent(ctx.x());
            Item realParams = cacheInfo.H(paramsMirorelPath, ctx);
            if (!cacheInfo.h) {
                realParams.AddParent(paramsMirorelPath);
            }
            ItemWrapper inputData = new ItemWrapper(realParams);
            ItemWrapper outputData = new ItemWrapper(ctx.cd());
            ItemWrapper localData = new ItemWrapper(ctx.Z());
            Item currentData = ctx.Z();
            string lib_0 = cacheInfo.q();
            currentFrame = ctx.q();
            if (!ResourceHelper.IsNullOrEmpty(lib_0)) {
                outputData.SetNamespaceName(lib_0);
            }
            try {
                // _path is set on the local data only while the operation runs and is cleared in
                // finally, even on failure.
                currentData.AssignAttribute("_path", (string)ctx.U.a());
                ScriptContext scriptContext = new ScriptContext(ctx, inputData, outputData, localData, this);
                RunOperation(op, scriptContext);
            }
            catch (System.Exception e) {
                // ScriptException and ItemModifiedException pass through as they are. A
                // MIRORELException with a null or empty code is rethrown with the namespaced base
                // name as its code. Any other exception is wrapped the same way using its Message,
                // with the original kept as the inner exception.
                if (e is ScriptException) {
                    throw;
                }
                if (e is ItemModifiedException) {
                    throw;
                }
                if (e is MIRORELException) {
                    if (((MIRORELException)e).GetCode() == null || ((MIRORELException)e).GetCode().Length == 0) {
                        throw new MIRORELException(ResourceHelper.ToNamespacedName(baseName), ((MIRORELException)e).GetMessage(), e);
                    }
                    throw;
                }
                throw new MIRORELException(ResourceHelper.ToNamespacedName(baseName), e.Message, e);
            }
            finally {
                currentData.AssignAttributeValues("_path", (ItemList2)null);
            }
        }

        public void Forward(ExecutionContext2 ctx, Item item) {
            // Before Invoke has run, currentFrame is null and forwarded items are dropped.
            if (currentFrame != null) {
                Item ctxdata = ctx.j();
                Item pevdata = ctx.Z();
                if ((object)ctxdata != (object)pevdata) {
                    ctxdata.AddParent(pevdata);
                }
                currentFrame.fz(ctx, item);
            }
        }

        string displayName;

        string baseName;

        string opName = "";

        CacheInfo cacheInfo;

        MIRORELOperation operation;

        Item paramsMirorelPath = new Item();

        string infoLibrary = "";

        ICompilable currentFrame;
    }
}
