/*
 * Yields exactly two EnumMethodeHttp values, GET then POST, on each enumeration of the returned
 * sequence.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumMethodeHttpHelper
    {
        public static IEnumerable<EnumMethodeHttp> EnumerateAll()
        {
            yield return EnumMethodeHttp.GET;
            yield return EnumMethodeHttp.POST;
        }
    }
}
