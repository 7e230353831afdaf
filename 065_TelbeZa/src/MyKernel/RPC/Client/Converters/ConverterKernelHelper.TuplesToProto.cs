/*
 * Lazily converts each integer pair in the list to a protobuf tuple message by delegating to
 * TupleToProto.
 */
using MyIdentity.BI;

using TelbeZa.RPC;

using System;
using System.ServiceModel;
using System.Collections.Generic;

namespace MyKernel.RPC.Client.Converters
{
    public static partial class ConverterKernelHelper
    {
        /// <summary>
        /// Conversion runs only during enumeration, so a null list throws then, not at call time.
        /// </summary>
        public static IEnumerable<TupleIntInt> TuplesToProto(List<Tuple<int, int>> tuples)
        {
            foreach (Tuple<int, int> tuple in tuples)
            {
                yield return TupleToProto(tuple);
            }
        }
    }
}
