/*
 * Declares a single Ping operation whose outcome comes back as a RetourAvecErreur.
 */
using Grpc.Core;
using MyCore.FW;
using MyException.FW;
using MyException.FW.Classe;
using GalroVik.FW;
using MyKernel.RPC.Client.Interface;

#region Interfaces

internal interface IAuthentificationConnection 
{
    RetourAvecErreur Ping();
}

#endregion
