using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyAdministrator.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.VueModele;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        private readonly List<ElementAvecAutorisationsBaseVM> _autorisationsProduits = [];
        private readonly List<ElementAvecAutorisationsBaseVM> _autorisationsModeles = [];
        private readonly List<ElementAvecAutorisationsBaseVM> _autorisationsEtls = [];

        /// <summary>The users and groups whose rights the rights tab shows, as tags.</summary>
        public ObservableCollection<TagUtilisateurAutorisationVM> SelectedUtilisateursAutorisationsTags { get; } = [];

        /// <summary>The kind of rights that the rights tab shows.</summary>
        public NommableValeurVM<EnumTypeAutorisationAdministrator> SelectedTypeAutorisationUndoRedo { get; } = new(EnumTypeAutorisationAdministrator.Produits, type => type.ToString());

        /// <summary>The rights tab's rows of the shown kind: each root, then its children that carry a right.</summary>
        public IEnumerable<ElementAvecAutorisationsBaseVM> ElementsAutorisations => ExtractAsVMAllItems(SelectedTypeAutorisationUndoRedo.Valeur switch
        {
            EnumTypeAutorisationAdministrator.Modeles => _autorisationsModeles,
            EnumTypeAutorisationAdministrator.ETL => _autorisationsEtls,
            EnumTypeAutorisationAdministrator.Produits => _autorisationsProduits,
            _ => [],
        });

        /// <summary>
        /// Builds the rights tab's roots from the open project: the administrable products, the published models and the ETLs.
        /// </summary>
        internal void ChargerAutorisations()
        {
            var gestion = ObjetBinded.GestionUtilisateurs;
            var undoRedoManager = _administratorDC.UndoRedoManager;
            Action<string, string> afficherToaster = _administratorDC.Toasters.AddToaster;
            _autorisationsProduits.Clear();
            _autorisationsProduits.AddRange(EnumProduitsOptionsHelper.GetProduitsAdministrables().Select(produit => new ProduitAutorisationVM(null, undoRedoManager, gestion, produit, this, afficherToaster)));
            _autorisationsModeles.Clear();
            _autorisationsModeles.AddRange(contexteProjet.PersistanceProjet.Projet.DossierPublies.SelectMany(dossier => dossier.Modeles).Select(modele => new ModeleAutorisationVM(modele, null, undoRedoManager, gestion, contexteProjet, this, afficherToaster)));
            _autorisationsEtls.Clear();
            var etls = new List<ProgrammeEtl>();
            if (((PersistanceProjetBase)contexteProjet.PersistanceProjet).GetPersistance() is PersistanceMySystemClientProgramation persistance && persistance.ChargerETLs(etls).IsOperationReussie)
            {
                _autorisationsEtls.AddRange(etls.Select(etl => new EtlAuthorizationVM(etl, null, undoRedoManager, gestion, this, afficherToaster)));
            }
            OnPropertyChanged(nameof(ElementsAutorisations));
        }
    }
}
