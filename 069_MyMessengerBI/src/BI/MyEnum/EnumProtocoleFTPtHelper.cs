/*
 * Gives translated labels for FTP protocols and a cached list of every EnumProtocolFTP value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyMessenger.BI.BI.MyEnum {
    public static class EnumProtocoleFTPtHelper {
        private static readonly List<EnumProtocolFTP> _enumProtocolesFTP;
        /// <summary>
        /// Built once, when the type is first used. EnumProtocolesFTP returns this same List, so
        /// edits by one caller are seen by all later callers.
        /// </summary>
        static EnumProtocoleFTPtHelper() {
            _enumProtocolesFTP = EnumHelper.GetValeurs<EnumProtocolFTP>().ToList();
        }

        public static string GetLibelle(this EnumProtocolFTP donnee) {
            switch (donnee) {
                case EnumProtocolFTP.FTP:
                    return Traduction.rs_ProtocoleFTP;

                case EnumProtocolFTP.FTPS:
                    return Traduction.rs_ProtocoleFTPS;

                case EnumProtocolFTP.SFTP:
                    return Traduction.rs_ProtocoleSFTP;

                // Only FTP, FTPS and SFTP have labels; any other value throws.
                default:
                    throw new ArgumentOutOfRangeException("donnee");
            }
        }

        public static List<EnumProtocolFTP> EnumProtocolesFTP {
            get {
                return _enumProtocolesFTP;
            }
        }
    }
}
