/*
 * File contract: a MyPath, a to-check flag, drive and server location flags, and a drive token
 * result that may carry an error.
 */
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele.Interface;

public interface IFichierVerifiable
{
    RetourAvecErreur<Tuple<TokenBase, Drive>> TokenOneDrive { get; }

    MyPath Fichier { get; }

    bool IsAVerifier { get; }

    bool IsFichierDrive { get; }

    bool IsFichierServeur { get; }
}
