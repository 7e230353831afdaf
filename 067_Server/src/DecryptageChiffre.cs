/*
 * Declares KeySchedule, a holder whose empty constructor leaves every field at its default, and
 * CipherException, whose three constructors pass message and inner exception straight to al.
 */
using System;
using System.Security.Cryptography;
using MyException.FW.Exceptions;
using MyMessenger.BI.BI.Messenger;

internal sealed class KeySchedule
{
    private r[] Entries;
    private byte Version;
    private string Name;
    private ReaderState[] States;
    private int Count;
    private int Index;

    public KeySchedule()
    {
    }
}

internal sealed class CipherException : al
{
    public CipherException() : base()
    { }

    public CipherException(string message) : base(message)
    { }

    public CipherException(string message, Exception tr) : base(message, tr)
    { }
}
