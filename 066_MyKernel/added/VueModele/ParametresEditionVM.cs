using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper.ParamsCDATA;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Helper;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// The time limit of a model's requests: the connection's own limit, or the one given here.
    /// </summary>
    public sealed class TimeoutVM : GalroVik.RUI.VueModele.VueModeleBase
    {
        private bool _isTimeOutDeLaConnexion;
        private TimeSpan _timeOut;

        public TimeoutVM(ConfigurationETL configuration)
        {
            _isTimeOutDeLaConnexion = configuration.IsTimeOutConnexion.Valeur;
            _timeOut = configuration.TimeOut.Valeur;
        }

        public TimeoutVM(Modele modele) : this(modele.ConfigurationETL)
        {
        }

        public bool IsTimeOutDeLaConnexion
        {
            get => _isTimeOutDeLaConnexion;
            set
            {
                _isTimeOutDeLaConnexion = value;
                OnPropertyChanged(nameof(IsTimeOutDeLaConnexion));
            }
        }

        public TimeSpan TimeOut
        {
            get => _timeOut;
            set
            {
                _timeOut = value;
                OnPropertyChanged(nameof(TimeOut));
            }
        }
    }

    /// <summary>
    /// A web-service parameter being edited: its name, method and flags, and its value as a formula.
    /// </summary>
    public sealed class ParametreWebServiceEditionVM : VueModeleBase<ParametreWebService>
    {
        private readonly Action<EnumMethodeWebService> _aChangeMethode;
        private readonly FormuleLightDC _valeurDC;

        public ParametreWebServiceEditionVM(ParametreWebService parametre, ConfigurationFichierBaseVM configuration = null, Action<EnumMethodeWebService> aChangeMethode = null, bool isLostFocus = true)
            : base(parametre)
        {
            _aChangeMethode = aChangeMethode;
            _valeurDC = ParametresEditionHelper.CreerValeurDC(parametre.Valeur, configuration, isLostFocus);
        }

        public FormuleLightDC ValeurDC => _valeurDC;

        public string Nom
        {
            get => ObjetBinded.Libelle;
            set
            {
                ObjetBinded.Libelle = value;
                OnPropertyChanged(nameof(Nom));
            }
        }

        public EnumMethodeWebService Methode
        {
            get => ObjetBinded.Methode;
            set
            {
                ObjetBinded.Methode = value;
                OnPropertyChanged(nameof(Methode));
                _aChangeMethode?.Invoke(value);
            }
        }

        public bool IsPassword
        {
            get => ObjetBinded.IsPassword;
            set
            {
                ObjetBinded.IsPassword = value;
                OnPropertyChanged(nameof(IsPassword));
            }
        }

        public bool IsRequis
        {
            get => ObjetBinded.IsRequis;
            set
            {
                ObjetBinded.IsRequis = value;
                OnPropertyChanged(nameof(IsRequis));
            }
        }
    }

    /// <summary>
    /// An extra option of a CData connection (connection string, OAuth or pagination): its name
    /// and its value as a formula; each change is reported to the owner.
    /// </summary>
    public sealed class ParametreSupplementaireCDataVM : VueModeleBase<ParametreSupplementaireCData>
    {
        private readonly Action _aChange;
        private readonly EnumTypeParamCDATA? _type;
        private readonly FormuleLightDC _valeurDC;

        public ParametreSupplementaireCDataVM(ParametreSupplementaireCData parametre, Action aChange = null, EnumTypeParamCDATA? type = null)
            : base(parametre)
        {
            _aChange = aChange;
            _type = type;
            _valeurDC = ParametresEditionHelper.CreerValeurDC(parametre.Valeur, null, true);
        }

        public FormuleLightDC ValeurDC => _valeurDC;

        public string Libelle
        {
            get => ObjetBinded.Libelle;
            set
            {
                ObjetBinded.Libelle = value;
                OnPropertyChanged(nameof(Libelle));
                _aChange?.Invoke();
            }
        }

        /// <summary>The option names of this kind that CData knows, offered while typing.</summary>
        public IEnumerable<ParamCDATA> ParametresConnus => ParamsCdataHelper.RechercherParamsCdata(_type, Libelle);

        /// <summary>The option's kind (connection string, OAuth or pagination), none when not given.</summary>
        public EnumTypeParamCDATA? TypeParametreSupplementaireConnecString => _type;

        private string _interfaceInscrip;

        /// <summary>The hint that the option's row shows in the editor.</summary>
        public string InterfaceInscrip
        {
            get => _interfaceInscrip;
            set
            {
                _interfaceInscrip = value;
                OnPropertyChanged(nameof(InterfaceInscrip));
            }
        }
    }

    internal static class ParametresEditionHelper
    {
        /// <summary>
        /// The value's formula editor; a source configuration offers its destination fields for
        /// completion.
        /// </summary>
        internal static FormuleLightDC CreerValeurDC(TexteFormule valeur, ConfigurationFichierBaseVM configuration, bool isLostFocus)
        {
            IChampOwner owner = configuration?.ModeleFichier;
            ContainerGenerateurIdentifiantChamp container = owner == null ? new ContainerGenerateurIdentifiantChamp(Array.Empty<IChampOwner>()) : new ContainerGenerateurIdentifiantChamp(owner);
            return new FormuleLightDC(valeur, EnumFormulesAllowed.Interne, container, null, () => ChampsDe(configuration), null, isLostFocus);
        }

        private static List<Champ> ChampsDe(ConfigurationFichierBaseVM configuration)
        {
            if (configuration?.ChampsDestinations == null)
                return new List<Champ>();
            return ChampVMHelper.EnumererArbreChamp<ChampBaseLocalBaseVM>(configuration.ChampsDestinations).OfType<ChampLocalVM>().Select(c => c.ObjetBinded).ToList();
        }
    }
}
