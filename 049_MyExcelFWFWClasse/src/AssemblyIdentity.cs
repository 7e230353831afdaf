/*
 * Keeps one fixed GUID as a private static read-only field of the AssemblyIdentity class.
 */
using System;
using System.Runtime.InteropServices;
using GalroVik.FW.Win;

namespace MyExcel.FW.FW.Classe
{
    internal static partial class AssemblyIdentity
    {
        private static readonly Guid u8RAIL2000GUID = new Guid("{68B3A2BD-E386-11d0-9DEE-C70020E1BB57}");
    }
}
