/*
 * Parameters for the case where no authentication is needed, registered under the key
 * "NoAuthenticationRequired". They report EnumTypeAuthentification.Aucun and add no settings of
 * their own.
 */
using System;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Authentification
{
    [ClasseAutomatized(Cle = CLE_CLASSE_AUTOMATIZED)]
    public sealed class AucuneAuthentificationParametres : AuthentificationParametresBase, ICopyable, IEnregistrable
    {
        public const string CLE_CLASSE_AUTOMATIZED = "NoAuthenticationRequired";

        public AucuneAuthentificationParametres()
        {
            // Both constructors call Initialiser after the base constructor has run.
            Initialiser();
        }
        public AucuneAuthentificationParametres(IAuthentificationParametres authentificationParametresBase) : base(authentificationParametresBase)
        {
            Initialiser();
        }

        public override EnumTypeAuthentification Type => EnumTypeAuthentification.Aucun;

        public override ICopyable CreerInstance()
        {
            // Returns a blank instance rather than one built from this object.
            return new AucuneAuthentificationParametres();
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Only base fields exist to copy, since this type declares none.
            base.Copy(elementACopier, copyArgs);
        }

        public override string Cle => GetCleSerialized<AucuneAuthentificationParametres>();
    }
}
