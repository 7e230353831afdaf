/*
 * Contract for a disposable file run that names its configuration and yields a sequence of
 * wrapped, disposable streams.
 */
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using System.IO;
using System.Collections.Generic;
using System;

namespace MyKernel.BI.Moteur.Classe
{
    public interface IExecutionFichier : IDisposable
    {
        string NomConfiguration { get; }

        IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> GetStream();
    }
}
