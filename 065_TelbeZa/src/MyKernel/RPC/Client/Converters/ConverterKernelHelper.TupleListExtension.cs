/*
 * Lazily maps each integer pair in a list to a TupleIntInt by calling TupleToProto on it.
 */
using System;
using System.Collections.Generic;

namespace MyKernel.RPC.Client.Converters
{
    public static partial class ConverterKernelHelper
    {
        public static IEnumerable<TelbeZa.RPC.TupleIntInt> ToConverter(this List<Tuple<int, int>> @this)
        {
            // The list is only read when the result is enumerated, so later changes to it still
            // show up.
            foreach (var elm in @this)
                yield return elm.TupleToProto();
        }    
    }
}
