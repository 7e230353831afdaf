using System;
using System.Collections.ObjectModel;
using System.Linq;
using GalroVik.FW.Interface;
using MyKernel.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;

namespace App.Views
{
    /// <summary>
    /// Explorer node for one database connection of the record viewer; its children are the connection's databases,
    /// each listing the tables that the user may see.
    /// </summary>
    internal sealed class ConnexionNodeVM : SelectedBaseVM<ConnexionBaseDeDonnee>, IExplorerFolder
    {
        private readonly VisualisationRecordVM _visualisationRecordVM;

        private readonly GalroVik.RUI.VueModele.Interface.ISelecteur _selecteur;

        internal ConnexionNodeVM(ConnexionBaseDeDonnee connexion, VisualisationRecordVM visualisationRecordVM, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) : base(connexion, selecteur)
        {
            _visualisationRecordVM = visualisationRecordVM;
            _selecteur = selecteur;
            Enfants = new ObservableCollection<IItemExplorateur>();
            SyncChildren();
        }

        public ObservableCollection<IItemExplorateur> Enfants { get; }

        public System.Collections.IList Liste => Enfants;

        public String Nom => ObjetBinded.Nom;

        IMyGroupe? IMyComposite.Parent => null;

        /// <summary>
        /// One child per database of the connection, built again from the connection's current list.
        /// </summary>
        public void SyncChildren()
        {
            Enfants.Clear();
            foreach (BaseDeDonnee baseDeDonnee in ObjetBinded.BaseDeDonnees)
            {
                Enfants.Add(new DatabaseExplorerItem(this, baseDeDonnee, _visualisationRecordVM, _selecteur));
            }
        }

        public Boolean IsMatchRecherche(String recherche, Boolean pasVerifierParent = false)
        {
            return Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
        }
    }
}
