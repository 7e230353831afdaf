using MyBuilder.BI.Interface;
using MyBuilder.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

#if FULLETREELECTRON
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyCore.FW.Utile;
#else
using MyException.FW.Interface;
using GalroVik.FW;
#endif

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed class DossierPubliedVM : VueModeleBase<DossierPublied>
    {
        readonly ObservableCollection<ModelePubliedVM> _modelesAutorised;
        readonly SourceProjetClient _source;

        public DossierPubliedVM(DossierPublied dossier, SourceProjetClient source)
            : base(dossier)
        {
            dossier.Modeles.Sort((m, n) => string.Compare(m.Nom, n.Nom, StringComparison.OrdinalIgnoreCase));
            _source = source;
            _modelesAutorised = new System.Collections.ObjectModel.ObservableCollection<ModelePubliedVM>();
        }

        public System.Collections.ObjectModel.ObservableCollection<ModelePubliedVM> ModelesAutorised { get { return _modelesAutorised; } }

        public static readonly string NomName = ReflexionHelper<DossierPubliedVM>.GetNomMembreAvecAjout(m => m.Nom);
        public string Nom => ObjetBinded.Nom;

        internal RetourAvecListErreur AutoriserModeles(List<ExtensionDTO> extensionUser)
        {
            if (ModelesAutorised.Count > 0)
                return new RetourAvecListErreur();
            var errors = new RetourAvecListErreur();
            foreach (Modele modele in ObjetBinded.Modeles)
            {
                ModelePubliedVM modelePubliedVM = new ModelePubliedVM(modele);
                var retour = LicenceCommercialeRUIHelper.AffecterExtensionValide(modelePubliedVM.ItemExtensionVM, extensionUser);
                if (!retour.IsOperationReussie)
                {
                    errors.Add(new RetourAvecErreur(false, modelePubliedVM.Nom));
                }
                var stock = _source.PersistanceProjet.Projet.GestionUtilisateurs.CanUtilisateurLoggedUtiliserModele(modele, _source.UtilisateurLogged);
                if (stock == MyKernel.BI.Securite.Enum.EnumAutorisation.AutoriserExecuter && _source.LicenceLogged != null && _source.LicenceLogged.IsAutoriserAfficherElement(modele) == true)
                    ModelesAutorised.Add(modelePubliedVM); 
            }
            return errors;
        }

    }


    public static class DossierPubliedVMHelper
    {
        public static RetourAvecListErreur Publier(this ICollection<DossierPubliedVM> dossiers, SourceProjetClient source)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();
            List<ExtensionDTO> extensionList = new List<ExtensionDTO>();
            if (dossiers.Any(m => m.ObjetBinded.Modeles.Any(modele => modele.InfoExtension.IsLicenceCommerciale)))
            {
                var retourExtension = source.PersistanceProjet.GetAuthentification().GetExtensions(source.Nom);
                if (!retourExtension.IsOperationReussie)
                    return new RetourAvecListErreur(retourExtension.ToRetourAvecErreur());

                extensionList = retourExtension.Retour;
            }

            foreach (DossierPubliedVM dossier in dossiers.ToList()) //ToList permet de travailler dessus le la liste comme si elle etais en readonly
            {
                var retourModeleChargement = dossier.AutoriserModeles(extensionList);
                if (!retourModeleChargement.IsOperationReussie)
                    retour.AddRange(retourModeleChargement);
                if (dossier.ModelesAutorised.Count == 0)
                    dossiers.Remove(dossier);
            }
            if (retour.MessageErreur.Length > 1)
                Prompt.ShowMessage(Traduction.rs_ModelesCiDessousSousExtensionLicenceCommerciale, EnumCustomDialogIcons.Info, default(EnumBoutonsDialog), null, retour.MessageErreur);
            return new  RetourAvecListErreur();
        }
        
    }
}
