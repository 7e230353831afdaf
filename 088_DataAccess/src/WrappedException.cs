/*
 * Passes a message and an inner exception unchanged to LogErrorRecord.
 */
using System;

namespace DataAccess
{

internal class WrappedException : LogErrorRecord {


    public WrappedException(String message, Exception innerException)
        : base(message, innerException)
    {
    }
}

}
