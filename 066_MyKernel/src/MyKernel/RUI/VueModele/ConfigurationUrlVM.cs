/*
 * Edits a server address (protocol, host, port) held in a bound IUri object and checks it with
 * lambda rules. The constructor builds the selectable protocol list and registers a port-range
 * rule plus, when URL checking is on, a server-filled rule, running each once so its state is
 * known at bind time. Setting Serveur or Port writes to the bound object, re-runs the matching
 * rule and raises change notifications, including ReglesMessage, which joins the descriptions of
 * all rules not respected. Rules added through AjouterRegle also feed that message.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Grpc.Net.Client;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;

using MyCore.FW.Helper;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyIdentity.BI.Interface;

using MyIdentity.Service.Helper;

using MyKernel.BI.BI.Classe;

using MyKernel.RUI.VueModele.MyEnum;

using MyTranslation.FW;



namespace MyKernel.RUI.VueModele;

public sealed class ConfigurationUrlVM : VueModeleBase<IUri>
{
    /// <summary>
    /// Stays null when isCheckUrl is false, which is why the Serveur setter calls it with a
    /// null-conditional.
    /// </summary>
    private readonly RegleLambda _regleServeurRemplie;
    private readonly RegleLambda _regleServeurPort;
    private readonly int         _portMin;
    private readonly int         _portMax;
    private readonly bool        _isCheckUrl;
    private readonly bool        _isModeLabelSimplifier;
    private readonly ObservableCollection<NommableValeurVM<EnumProtocole>> _protocoleSupportes;

    private NommableValeurVM<EnumProtocole> _selectedProtocol;

    public static readonly string SelectedProtocolName = ReflexionHelper<ConfigurationUrlVM>.GetNomMembreAvecAjout(p => p.SelectedProtocol);

    public static readonly string ServeurName          = ReflexionHelper<ConfigurationUrlVM>.GetNomMembreAvecAjout(p => p.Serveur);
    private static readonly     string _portName            = ReflexionHelper<ConfigurationUrlVM>.GetNomMembreAvecAjout(p => p.Port);
    private                     bool   _isProtocoleVerrouile;
    private static readonly     string _isProtocoleVerrouilName = ReflexionHelper<ConfigurationUrlVM>.GetNomMembreAvecAjout(p => p.IsProtocoleVerrouilled);
    private static readonly     string _reglesMessage    = ReflexionHelper<ConfigurationUrlVM>.GetNomMembreAvecAjout(p => p.ReglesMessage);

    public ConfigurationUrlVM(IUri config, IEnumerable<EnumProtocole> enumProtocoleSupportes, int portMin = 1024, int portMax = 65535, bool isModeLabelSimplifier = false, bool isCheckUrl = true)
    : base(config)
    {
        IsModeLabelSimplifier = isModeLabelSimplifier;

        _portMin    = portMin;
        _portMax    = portMax;
        _isCheckUrl = isCheckUrl;

        _isProtocoleVerrouile = false;

        EnumProtocole[] enumProtocoleSupportesArr = enumProtocoleSupportes as EnumProtocole[] ?? enumProtocoleSupportes.ToArray();
        // Each supported protocol is wrapped with EnumProtocoleHelper.GetLibelle as its display
        // label, keeping the order of the input sequence.
        _protocoleSupportes = new ObservableCollection<NommableValeurVM<EnumProtocole>>(enumProtocoleSupportesArr.Select(e => new NommableValeurVM<EnumProtocole>(e, EnumProtocoleHelper.GetLibelle)).ToList());

        if(_isCheckUrl)
        {
            _regleServeurRemplie = new RegleLambda(RegleUrlEstRemplieActif, EnumRegleIcone.Warning);
            _regleServeurRemplie.Verifier();
            Regles.Add(_regleServeurRemplie);
        }

        _regleServeurPort = new RegleLambda(RegleUrlEstCorrecteActif, EnumRegleIcone.Warning);
        _regleServeurPort.Verifier();
        Regles.Add(_regleServeurPort);

        // Picks the entry whose value matches the configured protocol, else the first supported
        // one; for example a configured protocol missing from the list selects the first entry.
        // First() is evaluated eagerly, so an empty protocol list throws here. The field is set
        // directly, so no change notification is raised.
        _selectedProtocol = ProtocoleSupportes.FirstOrDefault(e => e.Valeur == config.Protocole, ProtocoleSupportes.First());
    }

    public bool IsModeLabelSimplifier
    {
        get => _isModeLabelSimplifier;
        init => _isModeLabelSimplifier = value;
    }

    public ObservableCollection<NommableValeurVM<EnumProtocole>> ProtocoleSupportes => _protocoleSupportes;

    public NommableValeurVM<EnumProtocole> SelectedProtocol
    {
        get => _selectedProtocol;
        set
        {
            _selectedProtocol = value;
            OnPropertyChanged(SelectedProtocolName);
        }
    }

    public string Serveur
    {
        // The translated placeholder for an unset server is shown as an empty string (compared
        // case-insensitively), so the filled rule treats it as missing.
        get => ObjetBinded.Serveur.Equals(Traduction.rs_CleServeurNonRenseigner, StringComparison.InvariantCultureIgnoreCase) ? string.Empty : ObjetBinded.Serveur;
        set
        {
            // The value is trimmed before storing, so a null value throws here.
            ObjetBinded.Serveur = value.Trim();
            if(_isCheckUrl)
            {
                _regleServeurRemplie?.Verifier();
            }

            OnPropertyChanged(ServeurName);
            OnPropertyChanged(_reglesMessage);
        }
    }

    public int Port
    {
        get => ObjetBinded.Port;
        set
        {
            ObjetBinded.Port = value;
            _regleServeurPort.Verifier();
            OnPropertyChanged(_portName);
            OnPropertyChanged(_reglesMessage);
            // IsPortValide reads the rule state just refreshed above, so it must be notified after
            // Verifier.
            OnPropertyChanged("IsPortValide");
        }
    }

    public bool IsPortValide => _regleServeurPort.IsRespected;

    public bool IsProtocoleVerrouilled
    {
        get => _isProtocoleVerrouile;
        set
        {
            _isProtocoleVerrouile = value;
            OnPropertyChanged(_isProtocoleVerrouilName);
        }
    }


    public void AjouterRegle(RegleBase regle)
    {
        Regles.Add(regle);
    }

    /// <summary>
    /// Fails on a blank server; otherwise builds a gRPC channel from the server and current port
    /// only as a parse check, and any exception thrown while building it is reported as an invalid
    /// address.
    /// </summary>
    private IRetourAvecErreur RegleUrlEstRemplieActif()
    {
        if(string.IsNullOrWhiteSpace(Serveur))
        {
            return new RetourAvecErreur(false, Traduction.rs_UnServeurDoitEtreRenseigne, null);
        }

        try
        {
            GrpcChannel uriGrpc = MyGrpcClientHelper.GetUriGrpc(new ConfigurationServeur(Serveur){Port=Port}); 
        }
        catch (Exception)
        {
            return new RetourAvecErreur(false, Traduction.rs_AdresseServeurRenseigneeInvalide, null);
        }

        return RetourAvecErreur.OperationReussie;
    }

    private IRetourAvecErreur RegleUrlEstCorrecteActif()
    {
        // Both bounds are inclusive: with the defaults 1024 and 65535, port 80 fails, 1024 and
        // 65535 pass.
        if(ObjetBinded.Port >= _portMin && ObjetBinded.Port <= _portMax)
        {
            return RetourAvecErreur.OperationReussie;
        }

        return new RetourAvecErreur(false, string.Format(Traduction.rs_PortIncorrect, _portMin, _portMax), null);
    }

    /// <summary>
    /// One line per failing rule, in the order the rules were added; empty when every rule is
    /// respected.
    /// </summary>
    public string ReglesMessage => string.Join('\n', Regles.Where(p => !p.IsRespected).Select(e => e.Description));
}
