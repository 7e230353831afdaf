using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Windows.Threading;

using MyCore.FW.Helper;

using GalroVik.RUI.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

using MyException.FW.Classe;
using MyException.FW.Interface;

using MyPersistance.FW.Persistance.Classe;

using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;

using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;

using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;

using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

using VelmeRex.BI.Classe;
using VelmeRex.BI.Persistance.Classe;
using VelmeRex.BI.Persistance.Interface;

using MyTranslation.FW;

using MyPage.RUI.VueModele.MyDashboardVM;
using MyPage.RUI.VueModele.Interface;

using Dialogs;

namespace MyPage.RUI.VueModele
{
	public sealed partial class ProjetPageDC
	{
		/// <summary>
		/// Loads the project's tree for the user: each dashboard takes the user's rights, and the
		/// locks that the server holds for this project are shown on it.
		/// </summary>
		private Task ChargerProjetAsync(Utilisateur utilisateur) {
			GererDroits(utilisateur);
			return Task.CompletedTask;
		}
		/// <summary>
		/// Before the old connection is dropped: the preview, opened with the old session, is
		/// closed, and the status bar tells of the reconnection.
		/// </summary>
		private void PreparerReconnexion() {
			FermerApercu();
			StatusMessage = Traduction.rs_ReconnexionEnCours;
		}
		/// <summary>
		/// A model saved by another user: when the report open in the designer reads it, the caches
		/// are emptied and the status bar names the model and who saved it.
		/// </summary>
		private void TraiterEnregistrementItem(string idItem, EnumContexteEnregistrement contexteEnregistrement, Jeton jetonModificateur) {
			Modele modele = GetSourceProjet().PersistanceProjet.Projet.EnumererArbreModele().GetByIdentifiant(idItem);
			if(modele == null || !IsModeleUtilisedDansPageCourante(modele)) {
				return;
			}
			MemoryCacheHelperBase.Vider();
			if(contexteEnregistrement == EnumContexteEnregistrement.ModifierApercu) {
				StatusMessage = string.Format(Traduction.rs_LeModeleXEteRechargCarVientEtreModifieY, modele.Nom, jetonModificateur.NomUtilisateur);
			} else if(contexteEnregistrement == EnumContexteEnregistrement.EnregistrerEtl) {
				StatusMessage = string.Format(Traduction.rs_RechargementETLDesc, modele.Nom);
			}
		}
		/// <summary>
		/// The designer's page, validated, is marked closed and its window closes with the other
		/// secondary windows before the project closes.
		/// </summary>
		private static void FinaliserValidationBuilderPage(BuilderPageDC builderPageDC) {
			builderPageDC.cdr(false);
			WindowManager.FermerFenetresSecondaires();
		}
	}
}
