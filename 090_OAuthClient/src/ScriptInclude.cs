/*
 * Runs an included script in the caller's own context rather than in a child context as
 * IncludeBase.Execute does. Execute registers this object with ctx.En, sets ctx.jrm.o to "info"
 * when the input has an @info value, runs the loader and completes a read-through cache from the
 * captured items. Forward passes each item to the frame saved at the start and captures it, using
 * ctx.Z() as the first entry.
 */
namespace OAuthClient {
    using MelmeTro;

    sealed class ScriptInclude : IncludeBase {
        public ScriptInclude(ExecutionContext2 ctx, string libName, string encoding) : base(ctx, libName, encoding) { }

        public ScriptInclude(ExecutionContext2 ctx, string libName) : base(ctx, libName) { }

        public override void Execute(ExecutionContext2 ctx, bool hh) {
            ctx.jrm.q.k(loader.nyA());
            ctx.x("_input").AddParent(loadParams);
            captured = new ItemList2();
            try {
                frame = ctx.q();
                ctx.En(this);
                if (ctx.x() != null && ctx.x().GetValue("@info") != null) {
                    ctx.jrm.o = "info";
                }
                loader.nww(ctx);
                if (captured != null && captured.D() > 0) {
                    loader.nyA().H().CompleteWrite(ctx, captured);
                }
            }
            finally {
                // cc and the t call on jrm.q run in finally, so they happen even when the loader
                // throws.
                ctx.cc();
                ctx.jrm.q.t();
            }
        }

        public override void Forward(ExecutionContext2 ctx, Item value) {
            if (frame != null) {
                frame.fz(ctx, value);
            }
            if (loader.nyA() != null && loader.nyA().H() != null) {
                CacheElement mytrace = loader.nyA().H();
                if (!mytrace.IsCompleted() && mytrace.readThrough) {
                    if (captured.D() == 0) {
                        captured.Add(Item.CloneItem(ctx.Z(), false));
                    }
                    captured.Add(Item.CloneItem(value, false));
                }
            }
        }

        ICompilable frame;
    }
}
