/*
 * EdiException subtype whose two constructors hand an integer, message and optional inner
 * exception to the base.
 */
using System;
namespace DataAccess
{
    internal sealed class ScpSessionException : EdiException
    {
        internal ScpSessionException(int d, string e) : base(d, e)
        {
        }
        internal ScpSessionException(Exception d, int e, string h) : base(d, e, h)
        {
        }
    }
}
