using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Children of a local field group: one ChampLocalVM per field and one ChampGroupeLocalVM per
    /// sub-group, each with the group as its parent.
    /// </summary>
    public sealed class MyObservableChampLocalCollection : MyObservableVueModeleCollectionSimpleBase<ChampBaseLocalBaseVM, ChampBase>
    {
        private readonly bool _isVisibleSeulement;
        private readonly IReadOnlyTableCorrespondanceOwner _tableCorrespondanceOwner;
        private readonly ConfigurationFichierBaseVM _configurationLocale;
        private readonly ISelecteur _selecteur;
        private readonly EnumTypeExecution _typeExecution;
        private readonly ChampGroupeLocalVM _parent;

        public MyObservableChampLocalCollection(List<ChampBase> listeSource, bool isVisibleSeulement, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner,
            ConfigurationFichierBaseVM configurationLocale, ISelecteur selecteur, EnumTypeExecution typeExecution, ChampGroupeLocalVM parent)
            : base(listeSource)
        {
            _isVisibleSeulement = isVisibleSeulement;
            _tableCorrespondanceOwner = tableCorrespondanceOwner;
            _configurationLocale = configurationLocale;
            _selecteur = selecteur;
            _typeExecution = typeExecution;
            _parent = parent;
            PeuplerCollection();
        }

        public override ChampBaseLocalBaseVM Convertir(ChampBase objet)
        {
            if (objet is ChampGroupe champGroupe)
                return new ChampGroupeLocalVM(champGroupe, _tableCorrespondanceOwner, _configurationLocale, _selecteur, _typeExecution, _parent);
            return new ChampLocalVM((Champ)objet, _tableCorrespondanceOwner, _configurationLocale, _selecteur, _typeExecution, _parent);
        }

        protected override bool IsVisible(ChampBase objet) => !_isVisibleSeulement || objet.IsVisible;
    }

    /// <summary>
    /// A display mask as listed, read-only: its pattern and its category.
    /// </summary>
    public class MasqueAffichageReadOnlyVM : SelectedBaseVM<MasqueAffichage>
    {
        private string _affichage;

        public MasqueAffichageReadOnlyVM(MasqueAffichage masque) : base(masque, null)
        {
            _affichage = masque.MasqueNatif;
        }

        /// <summary>The pattern compared with a field's mask.</summary>
        public string Masque => ObjetBinded.MasqueNatif;

        /// <summary>The pattern as the spreadsheet shows it (local form).</summary>
        public string Affichage
        {
            get => _affichage;
            set
            {
                _affichage = value;
                OnPropertyChanged(nameof(Affichage));
            }
        }

        public void SetAffichage(string affichage) => Affichage = affichage;

        public EnumMasqueCategorie TypeMasqueEnum => ObjetBinded.ToEnumMasqueCategorie(EditeurRUI.Produit);

        public bool IsMasquePersonnalised => ObjetBinded.IsMasquePersonnalised;
    }

    /// <summary>
    /// A display mask being edited in the preferences.
    /// </summary>
    public sealed class MasqueAffichageVM : MasqueAffichageReadOnlyVM
    {
        public MasqueAffichageVM(MasqueAffichage masque) : base(masque)
        {
        }

        public MasqueAffichage MasqueAffichage => ObjetBinded;
    }
}

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Label of an enumeration value: the text of its Description or EnumMember attribute, else the
    /// given default.
    /// </summary>
    public static class EnumStringValueHelper
    {
        public static string GetStringValue(this Enum valeur, string valeurParDefaut = null)
        {
            var membre = valeur.GetType().GetField(valeur.ToString());
            if (membre == null)
                return valeurParDefaut;
            var description = (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(membre, typeof(System.ComponentModel.DescriptionAttribute));
            if (description != null)
                return description.Description;
            var enumMember = (System.Runtime.Serialization.EnumMemberAttribute)Attribute.GetCustomAttribute(membre, typeof(System.Runtime.Serialization.EnumMemberAttribute));
            return enumMember?.Value ?? valeurParDefaut;
        }
    }
}
