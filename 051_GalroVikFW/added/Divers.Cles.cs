using System;
using System.Collections.Generic;

namespace GalroVik.FW
{
    public static partial class Divers
    {
        /// <summary>
        /// The switches of the programs' command lines, compared without case by ArgsContientCle; the ETL mode's
        /// first argument is the bare word.
        /// </summary>
        public static class EnumCle
        {
            public const string I = "-" + nameof(I);
            public const string P = "-" + nameof(P);
            public const string C = "-" + nameof(C);
            public const string Password = "-" + nameof(Password);
            public const string Login = "-" + nameof(Login);
            public const string Maj = "-" + nameof(Maj);
            public const string Restart = "-" + nameof(Restart);
            public const string Kill = "-" + nameof(Kill);
            public const string Arreter = "-" + nameof(Arreter);
            public const string APropos = "-" + nameof(APropos);
            public const string Start = "-" + nameof(Start);
            public const string ETL = nameof(ETL);

            public static class __Derive
            {
                public const string __InstallerService = "-" + nameof(__InstallerService);
                public const string __Installer = "-" + nameof(__Installer);
                public const string __VerifierLicence = "-" + nameof(__VerifierLicence);
                public const string __ChangerMotDePasseAdminServeur = "-" + nameof(__ChangerMotDePasseAdminServeur);
            }
        }

        /// <summary>
        /// The position of the first argument that is the key, -1 when none is.
        /// </summary>
        public static int ArgsGetIndexCle(IList<string> args, string cle)
        {
            for (int i = 0; i < args.Count; i++)
            {
                if (string.Equals(args[i], cle, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
