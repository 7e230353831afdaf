/*
 * Part of the project administration view model, which also serves as a WCF callback target.
 * CallbackBehavior with UseSynchronizationContext set to false means callbacks are not marshalled
 * onto the UI synchronization context. This part holds two lazy sequences: the combined
 * user-and-group list for the project, and a flattening of elements that carry authorizations.
 * Both are rebuilt on every enumeration, so they read ObjetBinded and the project persistence as
 * they are at that moment.
 */
namespace MyAdministrator.RUI.VueModele
{
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Controls;
    using MyAdministrator.BI.Classe;
    using GalroVik.RUI;
    using MyIdentity.RUI.Visiteur;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.Securite.Classe;
    using MyKernel.BI.Service;
    using MyKernel.BI.Service.Persistance.Interface;
    using MyKernel.FW.Log;
    using MyKernel.RUI.Commun;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.MyEnumHelper;
    using MyKernel.RUI.VueModele.MyEnum;
    using MyKernel.BI.Service.Persistance.Projet;
    using MyKernel.BI.Service.Persistance.MasterData;
    using MyKernel.RUI.VueModele.Visiteur;
    using MyIdentity.BI.Classe;
    using MyADMINISTRATOR.RPC.Common;
    using MyKernel.RUI.VueModele.Utilisateur;
    using MyKernel.BI.Service.Persistance;
    using DotNetVersion;
    using MyAdministrator.BI;
    using MyKernel.RUI.VueModele.Securite;
    using ServiceInterface = MyKernel.BI.BI.Interface;
    using MyIdentity.BI.Service.Interface;
    using MyKernel.RUI.VueModele.Interface;

    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed partial class ProjetAdministratorDC : VueModeleBase<ProjetAdministrator>, IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack, IModifiable, IBandesAutorisationVMOwner, ISurchargesCountersOwner, ISpinner
    {
        #region Methodes Servie WCF
        /// <summary>
        /// Users first, then groups. The users are the project's own, read with an empty search
        /// text; groups are added only when a base group exists.
        /// </summary>
        private IEnumerable<SelectedUtilisateurBaseVM> CurrentUtilisateurSourceDetails
        {
            get
            {
                // The search runs on the first MoveNext rather than when the property is read, and
                // its results come ahead of any group.
                foreach (var item in RechercheUtilisateurBaseVM.RechercherUtilisateursByNomPrenomOuLogin(this.ObjetBinded.GestionUtilisateurs, this.contexteProjet.PersistanceProjet, string.Empty, MyKernel.RUI.VueModele.MyEnum.EnumModeRechercheUtilisateur.UtilisateursProjet, true))
                {
                    yield return item;
                }

                // Without a base group the sequence ends after the users, even if Groupes holds
                // entries.
                if (this.ObjetBinded.GestionUtilisateurs.GroupeBase == null)
                {
                    yield break;
                }

                // The base group is left out, and each remaining group is wrapped in a new
                // SelectedUtilisateurGroupeVM on every enumeration, in Groupes order.
                var list = this.ObjetBinded.GestionUtilisateurs.Groupes.Where(u => u != this.ObjetBinded.GestionUtilisateurs.GroupeBase).Select(u => new SelectedUtilisateurGroupeVM(u));
                foreach (var item in list)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Yields each given item followed by the children that
        /// SelectPossedeAutorisationAndParallel returns for it.
        /// </summary>
        private static IEnumerable<ElementAvecAutorisationsBaseVM> ExtractAsVMAllItems(IEnumerable<ElementAvecAutorisationsBaseVM> listeItem)
        {
            foreach (var item in listeItem)
            {
                yield return item;
                // The children come from that helper rather than from a recursive call here, so
                // the helper decides how deep the flattening goes.
                foreach (var itemEnfant in ProjetAdministratorDC.SelectPossedeAutorisationAndParallel(item.ListeEnfants))
                {
                    yield return itemEnfant;
                }
            }
        }
        #endregion
    }
}
