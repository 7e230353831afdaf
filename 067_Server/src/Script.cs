/*
 * Declares HashState, holding two version numbers and four uint words, and FeatureProbe, whose
 * static constructor caches adi() once, before the type's first use.
 */
using System.Collections.Concurrent;
using MyPersistance.FW.BI;

internal sealed class HashState
{
    private int MajorVersionOfMyCipher;

    private int MinorVersionOfMyCipher;

    private uint v1;

    private uint v2;

    private uint v3;

    private uint v4;

    public HashState()
    {
    }
}

internal static partial class FeatureProbe
{
    private static readonly bool isSupported;

    static FeatureProbe()
    {
        FeatureProbe.isSupported = adi();
    }
}
