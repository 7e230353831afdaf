/*
 * Gives translated labels for FTP authentication types and a cached list of every
 * EnumAuthentificationFTP value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyMessenger.BI.BI.MyEnum {
    public static class EnumAuthentificationFTPHelper {
        private static readonly List<EnumAuthentificationFTP> _enumAutentificationsFTP;
        /// <summary>
        /// Built once, when the type is first used. The property returns this same List, so a
        /// caller that edits it changes it for every later caller.
        /// </summary>
        static EnumAuthentificationFTPHelper() {
            _enumAutentificationsFTP = EnumHelper.GetValeurs<EnumAuthentificationFTP>().ToList();
        }

        public static string GetLibelle(this EnumAuthentificationFTP donnee) {
            switch (donnee) {
                case EnumAuthentificationFTP.LoginPassword:
                    return Traduction.rs_LoginMdp;

                case EnumAuthentificationFTP.FichierCle:
                    return Traduction.rs_FichierCle;

                // Only LoginPassword and FichierCle have labels; any other value throws.
                default:
                    throw new ArgumentOutOfRangeException("donnee");
            }
        }

        public static List<EnumAuthentificationFTP> EnumAutentificationsFTP {
            get {
                return _enumAutentificationsFTP;
            }
        }
    }
}
