/*
 * Implements HASHBYTES, which hashes a string or byte array through HashUtil.ComputeHash with an
 * algorithm chosen by name. A null in either argument gives null, a value of any other type
 * throws, and an algorithm name outside the eight listed returns null.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
    internal class HashBytesFunction : SqlFunctionBase {
        public HashBytesFunction()
            : base("HASHBYTES", 1, 2, 2) {
        } // HashBytesFunction

        public override object Evaluate(FunctionEvaluationContext context, object[] args) {
            ValidateArguments(args);
            if (IsNullArgument(args[0]) || IsNullArgument(args[1])) {
                return null;
            }
            // Lowercasing the name lets "SHA2_256" and "sha2_256" select the same branch.
            string algorithm = args[0].ToString().ToLower();
            if (args[1] is string || args[1] is byte[]) {
                byte[] data = null;
                if (args[1] is string) {
                    // Strings are turned into bytes by StringUtil.ToBytes before hashing, so the
                    // digest depends on that conversion.
                    data = StringUtil.ToBytes((string) args[1]);
                } else {
                    if (args[1] is byte[]) {
                        data = (byte[]) args[1];
                    }
                }
                // Each SQL-style name maps to the algorithm name HashUtil expects, for example
                // sha2_256 to SHA-256. A name such as sha2_384 matches none of them and reaches
                // the final return of null.
                if (algorithm.Equals("md5")) {
                    return HashUtil.ComputeHash("MD5", data);
                }
                if (algorithm.Equals("sha1")) {
                    return HashUtil.ComputeHash("SHA-1", data);
                }
                if (algorithm.Equals("sha2_256")) {
                    return HashUtil.ComputeHash("SHA-256", data);
                }
                if (algorithm.Equals("sha2_512")) {
                    return HashUtil.ComputeHash("SHA-512", data);
                }
                if (algorithm.Equals("sha3_224")) {
                    return HashUtil.ComputeHash("SHA3-224", data);
                }
                if (algorithm.Equals("sha3_256")) {
                    return HashUtil.ComputeHash("SHA3-256", data);
                }
                if (algorithm.Equals("sha3_384")) {
                    return HashUtil.ComputeHash("SHA3-384", data);
                }
                if (algorithm.Equals("sha3_512")) {
                    return HashUtil.ComputeHash("SHA3-512", data);
                }
            } else {
                // This message has no entry in the ErrorMessages table.
                throw ErrorMessages.CreateException("Function", ErrorMessages.Format("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted.", new object[] {
                }), new object[] {
                });
            }
            return null;
        } // Evaluate
    } // HashBytesFunction
}
