/*
 * Implements FILESIZE, which normalizes a URI argument, inspects it with ContentInspector, and
 * returns the target's length. The checks mirror FILEMODIFIEDTIME: each failure raises the
 * invalid-URI error with the normalized URI, or with an empty one when no URI was given.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class FileSizeFunction : SqlFunctionBase {
        public FileSizeFunction()
            : base("FILESIZE", 12, 1, 1) {
        } // FileSizeFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            string uri = SqlFunctionBase.converter.GetValueAsString(args[0], null);
            if (StringUtil.IsNullOrEmpty(uri)) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    ""
                });
            }
            uri = StringUtil.NormalizeUri(uri);
            ContentInspector inspector;
            try {
                // Any exception from the constructor, not only a malformed URI, is reported as an
                // invalid URI, and its own detail is dropped.
                inspector = new ContentInspector(uri);
            } catch (Exception) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    uri
                });
            }
            // Only an existing file passes; a directory raises the same error.
            if (!inspector.Exists() || !inspector.IsFile()) {
                throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[] {
                    uri
                });
            }
            return inspector.GetLength();
        } // Evaluate
    } // FileSizeFunction
}
