/*
 * Disposable account client returning the account list as an error-carrying result.
 */
using MyIdentity.BI.DTO;
using MyException.FW.Classe;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace MyKernel.BI.Service.Compte
{
    public interface ICompteSimple : IDisposable
    {
        RetourAvecErreur<List<InfoCompteDTO>> GetComptes();
    }
}
