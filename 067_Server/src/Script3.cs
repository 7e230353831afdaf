/*
 * NativeUIntElement passes 20 to its dh base; SizedElement forwards a caller-chosen value to that
 * constructor.
 */
using System;
using System.Security.Cryptography;
using MyPersistance.FW.BI;

internal sealed class NativeUIntElement : dh
{
    private nuint GetAndAddLastUsedReferenceOffset;

    public NativeUIntElement() : base(20)
    {
    }
}

internal abstract class SizedElement : dh
{
    public SizedElement(int size) : base(size)
    {
    }
}
