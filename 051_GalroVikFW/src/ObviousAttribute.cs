/*
 * An attribute with no properties or arguments, usable only as a marker.
 */
using System;

namespace GalroVik.FW
{
    public sealed class ObviousAttribute : Attribute
    {
        public ObviousAttribute() { }
    }
}
