/*
 * Logger that sends each accepted message as one string to an INameProvider callback instead of to
 * a log writer. The level given at construction is stored in the inherited field a: messages above
 * it are dropped, level -1 always passes, and nothing is sent once zb has cleared the callback. In
 * the main Log path, errors from the callback are swallowed.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Logger which forwards logged events to a configured callback.
    /// </summary>
    sealed class FilteredLogger : LegacyLogger 
    {
        private INameProvider callback;

        /// <summary>
        /// The base gets a null writer; output goes only through the callback.
        /// </summary>
        internal FilteredLogger(INameProvider callback, int level, string category) : base((LogWriter) null, category)
        {
            this.callback = callback;
            this.a = level;
        }

        public override bool IsEnabled(int level, ILogModule module)
        {
            // Example: with a configured level of 2, level 3 is rejected while 2, 1 and -1 pass.
            if ((level != -1) && (level > this.a))
            {
                return false;
            }

            if (this.callback == null) // If the callback is null, do not bother
            {
                return false;
            }

            return true;
        }

        public override void Log(int level, ILogModule module, string message, params object[] args)
        {
            if (IsEnabled(level, module))
            {
                // Call the callback...
                if (this.callback != null)
                {
                    try
                    {
                        // The text is the module's built text followed by the message, formatted
                        // with args only when there are any.
                        bool hasModule = (module != null);
                        bool hasArgs = (args != null && args.Length != 0);

                        System.Text.StringBuilder builder = new System.Text.StringBuilder();

                        if (hasModule)
                        {
                            module.Build(builder);
                        }

                        if (hasArgs)
                        {
                            message = StringUtil.TZ(message, true, args);
                        }

                        builder.Append(message);
                        this.callback.GetName(builder.ToString());
                    }
                    catch (System.Exception)
                    {
                        // Ignore exception.
                    }
                }
            }
        }

        /// <summary>
        /// Clears the callback before calling base.zb, so later messages are rejected by IsEnabled.
        /// </summary>
        public override void zb()
        {
            this.callback = null;
            base.zb();
        }

        [System.Obsolete]
        public override void Log(int level, string message, string uri, string[] args)
        {
            if ((level != -1) && (level > this.a)) // Filter
            {
                return;
            }

            // Message and uri are joined, or the uri is used alone when message is null; unlike
            // the other overload, an error from the callback is not caught here.
            string joined = (message == null) ? uri : ((message) + (uri));
            string formatted = joined;
            if (args != null && args.Length > 0)
            {
                formatted = StringUtil.rd(joined, args);
            }

            // Call the callback...
            if (this.callback != null)
            {
                this.callback.GetName(formatted);
            }
        }
    }
}
