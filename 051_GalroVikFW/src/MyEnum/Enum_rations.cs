/*
 * Enumerations for file-system capability flags, text encodings, operating systems and dialog
 * icons.
 */
using GalroVik.FW.Helper;
using System;

namespace GalroVik.FW.MyEnum
{
    /// <summary>
    /// Each member is one bit matching a Windows volume feature flag, so values combine with | and
    /// are tested with &amp;.
    /// </summary>
    [Flags()]
    public enum EnumFileSystemFeature : uint
    {
        CaseSensitiveSearch = 0x00000001,
        CasePreservedNames = 0x00000002,
        UnicodeOnDisk = 0x00000004,
        PersistentACLS = 0x00000008,
        FileCompression = 0x00000010,
        VolumeQuotas = 0x00000020,
        SupportsSparseFiles = 0x00000040,
        SupportsReparsePoints = 0x00000080,
        VolumeIsCompressed = 0x00008000,
        SupportsObjectIDs = 0x00010000,
        SupportsEncryption = 0x00020000,
        NamedStreams = 0x00040000,
        ReadOnlyVolume = 0x00080000,
        SequentialWriteOnce = 0x00100000,
        SupportsTransactions = 0x00200000,
    }

    public enum EnumEncodage
    {
        ANSI1252,
        UTF8,
    }

    public enum EnumSystemeExploitation
    {
        /// <summary>
        /// Windows is 0, the value of an uninitialized field, and UniqueWindow shares it.
        /// </summary>
        Windows,
        Linux,
        Indetermined,
        /// <summary>The Windows systems, whose migration scripts are .exe programs started directly (the others run them through /bin/sh).</summary>
        UniqueWindow = Windows
    }

    /// <summary>
    /// Near-synonyms such as Erreur, ERREUR and Error keep distinct values, so matching one
    /// spelling misses the others.
    /// </summary>
    public enum EnumCustomDialogIcons
    {
        None,
        Information,
        Question,
        Erreur,
        Warning,
        Check,
        HelpOutline,
        ERREUR,
        Error,
        Exclamation,
        Forbidden,
        Help,
        Info,
        Interrogation,
        Logo_Application,
        Love
    }
}
