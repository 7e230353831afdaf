/*
 * Yields EnumMethodeWebService values lazily; EnumerateAll gives GET, POST and HEAD, while
 * EnumerateEditeur narrows the choice to GET alone.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumMethodeWebServiceHelper
    {
        public static IEnumerable<EnumMethodeWebService> EnumerateAll()
        {
            yield return EnumMethodeWebService.GET;
            yield return EnumMethodeWebService.POST;
            yield return EnumMethodeWebService.HEAD;
        }
        /// <summary>
        /// Returns a one-element sequence.
        /// </summary>
        public static IEnumerable<EnumMethodeWebService> EnumerateEditeur()
        {
            yield return EnumMethodeWebService.GET;
        }
    }
}
