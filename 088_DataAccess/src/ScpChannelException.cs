/*
 * EdiException subtype whose two constructors pass an integer, a message and an optional inner
 * exception straight to the base.
 */
using System;
namespace DataAccess
{
    internal sealed class ScpChannelException : EdiException
    {
        internal ScpChannelException(int d, string e) : base(d, e)
        {
        }
        internal ScpChannelException(Exception d, int e, string h) : base(d, e, h)
        {
        }
    }
}
