/*
 * Loads a script that exists as a compiled class. The constructor derives a package.class name
 * from the path, and Resolve asks the context for the handler of that class and sets its directory
 * and location. GetLoaderSink and Load can be used only after Resolve, because handler stays null
 * until then.
 */
namespace OAuthClient {
    using System;
    using MelmeTro;

    internal sealed partial class FileInclude : IScriptHandler {
        private string className;
        private string path;
        private string encoding;
        private IScriptHandler handler;

        public FileInclude(string path, string encoding) {
            this.path = path;
            this.encoding = encoding;
            // This is the same package.class form that IncludeBase passes to hv when it decides
            // whether a compiled class exists.
            className = CodeBuilderBase.GetPackageFromPath(path) + "." + CodeBuilderBase.GetClassName(path);
        }

        public bool IsResolved() {
            return handler != null;
        }

        public void Resolve(ExecutionContext2 ctx) {
            handler = ctx.Ec(className);
            // With an empty directory, only the path itself and whatever CombinePathWithBase takes
            // from ctx decide the location.
            ApplyLocation(ctx, handler, "", this.path);
        }

        public RootDirective GetLoaderSink() {
            return handler.nyA();
        }

        public void Load(ExecutionContext2 ctx) {
            handler.nww(ctx);
        }

        /// <summary>
        /// Sets the loader's directory and location. "a/b/c.mirorel" gives directory "a/b", while
        /// "c.mirorel" and "/c.mirorel" give "". If combining or normalising throws, the error is swallowed
        /// and the arguments are used as passed.
        /// </summary>
        public static void ApplyLocation(ExecutionContext2 ctx, IScriptHandler target, string directory, string location) {
            try {
                location = ResourceHelper.NormalizeSlashes(ResourceHelper.CombinePathWithBase(ctx, directory, location));
                int index = location.LastIndexOf('/');
                if (index > 0) {
                    directory = StringHelper.S(location, 0, index);
                }
                else {
                    directory = "";
                }
            }
            catch (Exception) {
            }
            target.nyA().k(directory);
            target.nyA().c(location);
        }
    }
}
