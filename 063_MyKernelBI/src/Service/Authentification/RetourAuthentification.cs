/*
 * Immutable result of an authentication attempt: an outcome code with message and detail, plus
 * flags for server connection, cancellation and project refresh. It can be built from raw values
 * or from either of two error-result types.
 */
namespace MyKernel.BI.Service.Authentification;

public sealed class RetourAuthentification
{
    private readonly bool _isException;

    private readonly string _pileAppel;

    private readonly MyException.FW.Classe.EnumRetour _resultat;

    private readonly string _message;

    private readonly string _detail;

    private readonly bool _isConnectedToServeur;

    private readonly bool _isAnnuled;

    private readonly bool _isMettreAJourProjets;

    /// <summary>
    /// On this path IsException stays false and PileAppel stays null.
    /// </summary>
    public RetourAuthentification(MyException.FW.Classe.EnumRetour resultat, string message, string detail, bool isConnectedToServeur, bool isAnnuled, bool isMettreAJourProjets = false)
    {
        _resultat = resultat;
        _message = message;
        _detail = detail;
        _isConnectedToServeur = isConnectedToServeur;
        _isAnnuled = isAnnuled;
        _isMettreAJourProjets = isMettreAJourProjets;
    }

    /// <summary>
    /// Success maps to OperationReussie and any failure maps to Erreur. This is the only
    /// constructor that copies the exception flag and call stack from its source.
    /// </summary>
    public RetourAuthentification(MyException.FW.Interface.IRetourAvecErreur retour, bool isConnectedToServeur, bool isAnnuled, bool isMettreAJourProjets = false)
        : this(retour.IsOperationReussie ? MyException.FW.Classe.EnumRetour.OperationReussie : MyException.FW.Classe.EnumRetour.Erreur, retour.MessageErreur, retour.DetailErreur, isConnectedToServeur, isAnnuled, isMettreAJourProjets)
    {
        _isException = retour.IsException;
        _pileAppel = retour.PileAppel;
    }

    /// <summary>
    /// The source's result code is kept as it is, and IsMettreAJourProjets is always false on this
    /// path.
    /// </summary>
    public RetourAuthentification(MyException.FW.Classe.RetourAvecErreurEtWarning retour, bool isConnectedToServeur, bool isAnnuled)
        : this(retour.Resultat, retour.Message, retour.Detail, isConnectedToServeur, isAnnuled, false)
    {
    }

    public bool IsException => _isException;

    public string PileAppel => _pileAppel;

    public MyException.FW.Classe.EnumRetour Resultat => _resultat;

    public string Message => _message;

    public string Detail => _detail;

    public bool IsConnectedToServeur => _isConnectedToServeur;

    public bool IsAnnuled => _isAnnuled;

    public bool IsMettreAJourProjets => _isMettreAJourProjets;
}
