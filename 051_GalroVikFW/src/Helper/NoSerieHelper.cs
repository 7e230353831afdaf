/*
 * Builds and caches a per-machine identifier string. The first call computes it, and every later
 * call returns the cached value. On Linux it is a fixed literal. Otherwise it is the serial number
 * of the C: volume, or of the first readable volume, with a WMI disk-drive query as the fallback.
 * A Windows value is reduced to digits, padded with 'a' or cut to nine characters, then
 * lowercased.
 */
using MyCore.FW.Helper;
using GalroVik.FW.MyEnum;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Management;
using System.Collections.Generic;
using System.Security.Principal;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Retourner le numéro de série du poste
    /// </summary>
    public static class NoSerieHelper
    {
        #region Fields
        /// <summary>
        /// Minimum and maximum are equal, so every Windows result ends up exactly nine characters
        /// long.
        /// </summary>
        private const int NombreCarMin = 9;
        private const int NombreCarMax = 9;

        /// <summary>
        /// Null means the identifier has not been computed yet.
        /// </summary>
        private static string _sCertificatCourant;
        #endregion

        #region PInvoke
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation( //GetVolumeInformation
            string root,
            StringBuilder volumenombuff,
            int volumenamesize,
            out uint volumeserialnumber,
            out uint volumefilecomponentlength,
            out EnumFileSystemFeature volumeflags,
            StringBuilder volumefilesystemnamebuffer,
            int nfilesystemnamesize);
        #endregion

        #region Public methodes
        /// <summary>
        /// Retourner le No serie du poste où tourne le code
        /// </summary>
        /// <returns></returns>
        public static string GetNoSerie()
        {
            // On évite de faire st cela à chaque fois
            if (_sCertificatCourant != null)
            {
                return _sCertificatCourant;
            }

            // The Linux literal skips the digit-only formatting below, so it is neither nine
            // characters nor numeric.
            if (SystemeExploitationHelper.SystemeExploitation == EnumSystemeExploitation.Linux)
            {
                _sCertificatCourant = "noSerieLinux";
            }
            else
            {
                _sCertificatCourant = GetNoSerieVolumeBiosWMI();
            }

            return _sCertificatCourant;
        }
        #endregion

        #region GetNoSerieBiosWMI
        /// <summary>
        /// Retourner le No de serie du poste par le volume ou le périphérique
        /// </summary>
        /// <returns></returns>
        private static string GetNoSerieVolumeBiosWMI()
        {
            #region Volume
            var m_volumename = new StringBuilder(256);
            var volumename = new StringBuilder(256); // volume name.
            var logicalDrives = System.Environment.GetLogicalDrives();

            var volumeserialnumber = string.Empty;
            // C: is checked case-insensitively and always preferred when present, even if its
            // lookup fails.
            if (logicalDrives.Contains(@"C:\",StringComparer.OrdinalIgnoreCase))
            {
                // On priviligie tjs le c:
                var succes = GetVolumeInformation(@"C:\", m_volumename, m_volumename.Capacity - 1, out var lpVolumeSerialNumber, out var maximumcomponentlength, out var lpFileSystemFlags, volumename, volumename.Capacity - 1);
                if (succes)
                {
                    // The uint serial is written in decimal; for example, 0x12345678 becomes
                    // "305419896".
                    volumeserialnumber = lpVolumeSerialNumber.ToString();
                }
            }
            else
            {
                // Stops at the first drive whose information can be read; if none succeeds, the
                // serial stays empty.
                foreach (var logicalDrive in logicalDrives)
                {
                    var succes = GetVolumeInformation(MyFile.Data.Helper.PathHelper.GetCheminRoot(logicalDrive), m_volumename, m_volumename.Capacity - 1, out var lpVolumeSerialNumber, out var maximumcomponentlength, out var lpFileSystemFlags, volumename, volumename.Capacity - 1);
                    if (succes)
                    {
                        volumeserialnumber = lpVolumeSerialNumber.ToString();
                        break;
                    }
                }
            }
            #endregion

            #region Peripherique
            if (string.IsNullOrEmpty(volumeserialnumber))
            {
                const string manuf = "SanDisk";
                
                var drives = new Dictionary<int, string>();

                // WQL excludes any disk whose DeviceID contains "Virtual".
                var collection =  new ManagementObjectSearcher(@"Select * From Win32_DiskDrive Where Not DeviceID like '%Virtual%'").Get();

                if (collection.Count == 0)
                {
                    throw new SecurityException($"Impossible de trouver le disque virtuel. Le periph n'est pas disponible");
                }

                foreach (ManagementBaseObject diskdrive in collection)
                {
                    var info = diskdrive;

                    var manufacturer = StringHelper.ToSecureString(info["Manufacturer"], string.Empty);
                    // Drives whose manufacturer does not contain the searched text are ignored.
                    if (!StringHelper.Contains(manufacturer, manuf, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    var deviceid = info["DeviceID"].ToString().Trim();
                    // The key is the integer that follows the searched text in the manufacturer; a
                    // manufacturer ending in that text plus "3" gives key 3. int.Parse throws on
                    // anything non-numeric, and Add throws on a duplicate key.
                    drives.Add(int.Parse(manufacturer.Substring(manufacturer.IndexOf(manuf, StringComparison.OrdinalIgnoreCase) + manuf.Length)), deviceid);
                }

                if (drives.Count == 0)
                {
                    throw new Exception("Impossible de trouver le numéro de série du périphérique utile sur l'hôte");
                }

                // Only key 0 is read, and a missing key throws. The stored value is the DeviceID,
                // not a serial number.
                volumeserialnumber = drives[0];
            }
            #endregion

            #region On formate
            // Only the digits survive, so a DeviceID such as "\\.\PHYSICALDRIVE0" becomes "0" and
            // is padded to "0aaaaaaaa".
            volumeserialnumber = RegexHelper.ValidateNumSerie(volumeserialnumber);

            if (NombreCarMin > volumeserialnumber.Length)
            {
                volumeserialnumber += new string(Char.Parse("a"), NombreCarMin - volumeserialnumber.Length);
            }
            else if (NombreCarMax < volumeserialnumber.Length)
            {
                // Keeps the first nine characters; for example, "3054198961" becomes "305419896".
                volumeserialnumber = volumeserialnumber.Remove(NombreCarMax);
            }
            #endregion

            return volumeserialnumber.ToLower();
        }
        #endregion
    }
}
