/*
 * EdiException subtype whose constructors forward an integer, message and optional inner exception
 * unchanged.
 */
using System;
namespace DataAccess
{
    internal sealed class ScpFileException : EdiException
    {
        internal ScpFileException(int d, string e) : base(d, e)
        {
        }
        internal ScpFileException(Exception d, int e, string h) : base(d, e, h)
        {
        }
    }
}
