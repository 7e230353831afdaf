using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// The project tree as a searchable picker: the search text filters the tree; the search for
    /// invalid models shows only the models whose editor breaks a rule.
    /// </summary>
    public sealed class ListeSourceProjet : VueModeleBase, IProjectItemPicker
    {
        private readonly ProjetDataDC _projetDataDC;
        private string _texteRechercheItemProjet;
        private bool _isAfficherModelesInvalides;
        private ICommand _clearRechercheCommand;

        internal ListeSourceProjet(ProjetDataDC projetDataDC)
        {
            _projetDataDC = projetDataDC;
        }

        public ProjetDataDC ProjetDataDC => _projetDataDC;

        public MyObservableItemProjetCollection ListeAAfficher => _projetDataDC.Liste;

        public SelecteurMultiple<IItemProjetVM<ItemProjetBase>> SelecteurItemProjet => _projetDataDC.GetSelecteurItems();

        /// <summary>A new search text leaves the invalid-models search and filters the tree by name.</summary>
        public string TexteRechercheItemProjet
        {
            get => _texteRechercheItemProjet;
            set
            {
                _texteRechercheItemProjet = value;
                _isAfficherModelesInvalides = false;
                Rechercher();
                OnPropertyChanged(nameof(TexteRechercheItemProjet));
            }
        }

        public ICommand ClearRechercheCommand => _clearRechercheCommand ??= new DelegateCommand(() => TexteRechercheItemProjet = string.Empty);

        public bool IsAfficherArbreItemsProjet => true;

        public bool IsAfficherModelesInvalides => _isAfficherModelesInvalides;

        public void NettoyeSelection() => SelecteurItemProjet.Deselectionner(true);

        /// <summary>The tree keeps only the invalid models and their folders.</summary>
        internal void ReplierTout()
        {
            _isAfficherModelesInvalides = true;
            Rechercher();
            OnPropertyChanged(nameof(IsAfficherModelesInvalides));
        }

        private void Rechercher()
        {
            NettoyeSelection();
            ((IEnumerable<IElementArborscentRecherchable>)ListeAAfficher).Rechercher(_texteRechercheItemProjet);
        }
    }
}
