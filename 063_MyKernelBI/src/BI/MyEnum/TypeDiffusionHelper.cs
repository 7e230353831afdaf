/*
 * Lists the six diffusion types in a fixed order and maps each one to a translated label. A caller
 * can walk GetTypeDiffusions and show every entry through GetLibelle.
 */
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
namespace MyKernel.BI.BI.MyEnum
{
    public static partial class TypeDiffusionHelper
    {
        public static IEnumerable<EnumTypeDiffusion> GetTypeDiffusions()
        {
            yield return EnumTypeDiffusion.CenterBE;
            yield return EnumTypeDiffusion.ReseauLocal;
            yield return EnumTypeDiffusion.Email;
            yield return EnumTypeDiffusion.Center;
            yield return EnumTypeDiffusion.ServeurFTP;
            yield return EnumTypeDiffusion.Cloud;
        }
        /// <summary>
        /// Only ServeurFTP has a short form: passing false gives rs_FTP instead of rs_ServeurFTP.
        /// The other values ignore isLibelleLong, and a value outside the six cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetLibelle(this EnumTypeDiffusion type, bool isLibelleLong = true)
        {
            return type switch
            {
                EnumTypeDiffusion.CenterBE => Traduction.rs_parCenterBE,
                EnumTypeDiffusion.ReseauLocal => Traduction.rs_ReseauLocal,
                EnumTypeDiffusion.Email => Traduction.rs_Email,
                EnumTypeDiffusion.Center => Traduction.rs_Center,
                EnumTypeDiffusion.ServeurFTP => isLibelleLong == false ? Traduction.rs_FTP : Traduction.rs_ServeurFTP,
                EnumTypeDiffusion.Cloud => Traduction.rs_OneDrive,
                _ => throw new ArgumentOutOfRangeException(nameof(type)),
            };
        }
    }
}
