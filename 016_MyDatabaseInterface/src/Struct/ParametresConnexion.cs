/*
 * Pairs a connection kind with a timeout, and grants three named connection assemblies access to
 * this assembly's internal members.
 */
using MyDatabase.Interface.MyEnum;
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MyDatabase.Connexion")]
[assembly: InternalsVisibleTo("MyDatabase.ConnexionADO")]
[assembly: InternalsVisibleTo("MyDatabase.ConnexionNatif")]

namespace MyDatabase.Interface.Struct
{
    /// <summary>
    /// default(ParametresConnexion) holds EnumConnexion.Undefined, the zero member, and
    /// TimeSpan.Zero.
    /// </summary>
    public readonly struct ParametresConnexion
    {
        public readonly EnumConnexion ConnexionType;
        public readonly TimeSpan TimeOut;

        public ParametresConnexion(EnumConnexion connexionType, TimeSpan timeOut)
        {
            ConnexionType = connexionType;
            TimeOut = timeOut;
        }
    }
}
