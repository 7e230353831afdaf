/*
 * BitReinterpreter overlays a ulong and a double at one offset so a static check can compare a
 * double's raw bits with a fixed pattern. CipherConfig holds an enabled flag and two bp parts it
 * rejects as null.
 */
using System;
using System.Security.Cryptography;
using MyPersistance.FW.BI;
using MyPersistance.FW.BI.Exceptions;
using MyPersistance.FW.BI.Interface;
using MyPersistance.FW.BI.Modeles.Query.Expressions;
using MyPersistance.FW.BI.Modeles.Query.SqlClause;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
internal struct BitReinterpreter
{
    public static bool isCompatible;

    /// <summary>
    /// Both fields start at offset 0, so writing _floatValue makes its exact 64 bits readable
    /// through _ulongValue.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(0)]
    private ulong _ulongValue;

    [System.Runtime.InteropServices.FieldOffset(0)]
    private double _floatValue;

    static BitReinterpreter()
    {
        BitReinterpreter type;
        type = default(BitReinterpreter);
        type._floatValue = 2.584282340946878e+43;

        // Runs once per type load; isCompatible is true only when the stored bits equal the
        // expected constant.
        BitReinterpreter.isCompatible = type._ulongValue == 5256416082139472972;
    }
}

internal sealed class CipherConfig
{
    private readonly bool _enabled;

    private readonly bp _primary;

    private readonly bp _secondary;

    /// <summary>
    /// Both null checks run before any assignment, so construction either fails with
    /// ArgumentNullException or sets all three fields.
    /// </summary>
    public CipherConfig(bool enabled, bp primary, bp secondary)
    {
        if (primary == null)
        {
            throw new ArgumentNullException(StringTable.mi(-12187004));
        }

        if (secondary == null)
        {
            throw new ArgumentNullException(StringTable.mi(-12186998));
        }

        _enabled = enabled;
        _primary = primary;
        _secondary = secondary;
    }
}
