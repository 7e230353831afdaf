/*
 * Implements FILEMODIFIEDTIME, which normalizes a URI argument, inspects it with ContentInspector,
 * and returns its last-modified value as a date-time. An empty URI, a failing inspector, a missing
 * target or a target that is not a file all raise the same invalid-URI error.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class FileModifiedTimeFunction : SqlFunctionBase {
        public FileModifiedTimeFunction()
            : base("FILEMODIFIEDTIME", 6, 1, 1) {
        } // FileModifiedTimeFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string uri = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            if (StringUtil.IsNullOrEmpty(uri)) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    ""
                });
            }
            // Normalizing first means the inspector and any later error message both see the
            // normalized form.
            uri = StringUtil.NormalizeUri(uri);
            ContentInspector inspector;
            try {
                inspector = new ContentInspector(uri);
            } catch (Exception) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    uri
                });
            }
            // Directories and missing paths fail here as well.
            if (inspector == null || !inspector.Exists() || !inspector.IsFile()) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    uri
                });
            }
            // The last-modified value goes through DateTimeParts.FromMilliseconds and is then
            // converted to a date-time.
            return DateTimeParts.FromMilliseconds(inspector.GetLastModified(), false).ToDateTime();
        } // Evaluate
    } // FileModifiedTimeFunction
}
