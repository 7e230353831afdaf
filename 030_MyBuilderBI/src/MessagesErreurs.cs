/*
 * Gathers localized error message texts from the kernel project's resources into one fixed array
 * whose entries are reached by position.
 */
namespace MyBuilder.BI
{
    /// <summary>
    /// Static and internal, so the table exists once per application domain and is visible only
    /// inside this assembly.
    /// </summary>
    internal static class MessagesErreurs
    {
        /// <summary>
        /// A static initializer fills this array, so each resource property is read once, when the
        /// class is first used. The strings keep the UI culture current at that moment and do not
        /// follow later culture changes. The array holds 28 entries, valid indices 0 to 27, and an
        /// entry's position is its only identity, so inserting or reordering lines shifts every
        /// later index. Readonly fixes the field but not the elements, which stay writable.
        /// </summary>
        public static readonly string[] Messages = new string[]
        {
            MyKernel.BI.Properties.Resources.BBIException_BBIException_SElementTypeNonTrouv,
            MyKernel.BI.Properties.Resources.BBIException_BBIException_SDwelement,
            MyKernel.BI.Properties.Resources.BBIException_BBIException_Sdscelemen,
            MyKernel.BI.Properties.Resources.BBIException_BBIException_Sdwternelem,
            MyKernel.BI.Properties.Resources.BBIException_BBIException_Sdwelemend,
            MyKernel.BI.Properties.Resources.BBIException_BBIException_Sfalemente,
            MyKernel.BI.Properties.Resources.BException_BException_STrdistingue,
            MyKernel.BI.Properties.Resources.BException_BException_STrlgale,
            MyKernel.BI.Properties.Resources.BException_BException_STrelgal,
            MyKernel.BI.Properties.Resources.BException_BException_STelntrouv,
            MyKernel.BI.Properties.Resources.BException_BException_STrstable,
            MyKernel.BI.Properties.Resources.BException_BException_STrctable,
            MyKernel.BI.Properties.Resources.BException_BException_STrlsion,
            MyKernel.BI.Properties.Resources.BException_BException_STrmtcheck,
            MyKernel.BI.Properties.Resources.BException_BException_STrnorder,
            MyKernel.BI.Properties.Resources.BException_BException_STeduproj,
            MyKernel.BI.Properties.Resources.BException_BException_STeduproj0,
            MyKernel.BI.Properties.Resources.BException_BException_STrttable,
            MyKernel.BI.Properties.Resources.BException_BException_STlncach,
            MyKernel.BI.Properties.Resources.BException_BException_STlnlock,
            MyKernel.BI.Properties.Resources.BException_BException_SElmstab,
            MyKernel.BI.Properties.Resources.BException_BException_STerlltb,
            MyKernel.BI.Properties.Resources.BException_BException_SEtatind,
            MyKernel.BI.Properties.Resources.BException_BException_SEtreseau,
            MyKernel.BI.Properties.Resources.BException_BException_STistence,
            MyKernel.BI.Properties.Resources.BException_BException_STisterie,
            MyKernel.BI.Properties.Resources.BException_BException_SLimangee,
            MyKernel.BI.Properties.Resources.BException_BException_SLlen0
        };
    }
}
