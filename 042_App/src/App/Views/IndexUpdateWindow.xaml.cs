using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using System;
using System.Windows;
using System.Windows.Input;
using MyData.RUI.VueModele;
using IxbeRix.RUI.Service;
using MyKernel.BI.Service.Interface;
using MyTranslation.FW;
using MyKernel.BI.Classe;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using GalroVik.FW.Win.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.Classe;
using MyCore.FW.Helper;

namespace App.Views
{
    internal class IndexUpdateWindow : FormVM, IServiceETLCallBack, System.Windows.Markup.IComponentConnector
    {
        private readonly ProjetDataDC _lObjetBinded;
        private ServiceETLClient _lClientService;
        private bool _lIsTravailEnCours;
        private static readonly string NomProprieteIsTravailEnCours = ReflexionHelper<IndexUpdateWindow>.GetNomMembreAvecAjout(x => x.IsTravailEnCours);
        private string _lMessage;
        private static readonly string NomProprieteMessage = ReflexionHelper<IndexUpdateWindow>.GetNomMembreAvecAjout(x => x.Message);
        private string _lDetail;
        private static readonly string NomProprieteDetail = ReflexionHelper<IndexUpdateWindow>.GetNomMembreAvecAjout(x => x.Detail);
        private ICommand mFermerCommand;
        private bool _contentLoaded;

        #region Constructeur

        public IndexUpdateWindow(ProjetDataDC pObjetBinded)
        {
            _lObjetBinded = pObjetBinded;
            InitializeComponent();
            Lancer();
        }

        #endregion //Constructeurs

        #region Redefinitions

        public override string NomUniquePourSizeForm => "wDataModele";

        #endregion //Redefinitions

        #region Propriétés

        public bool IsTravailEnCours
        {
            get { return _lIsTravailEnCours; }
            set
            {
                _lIsTravailEnCours = value;
                OnPropertyChanged(NomProprieteIsTravailEnCours);
            }
        }

        public string Message
        {
            get { return _lMessage; }
            set
            {
                _lMessage = value;
                OnPropertyChanged(NomProprieteMessage);
            }
        }

        public string Detail
        {
            get { return _lDetail; }
            set
            {
                _lDetail = value; OnPropertyChanged(NomProprieteDetail);
            }
        }

        #endregion //Propriétés

        #region Commandes

        public ICommand FermerCommand => this.mFermerCommand ?? (this.mFermerCommand = new DelegateCommand(() => Fermer()));

        private void Fermer()
        {
            Close();
        }

        #endregion //Commandes

        #region Méthodes

        private async void Lancer()
        {
            try
            {
                var lItemVM = (ItemModeleDataVM)_lObjetBinded.SelectedItemProjet;
                IsTravailEnCours = true;
                Message = string.Format(Traduction.rs_MiseAJourIndexesModele0EnCours, lItemVM.Nom);
                var lRetour = await Task.Run(() => RunModele(lItemVM.ObjetBinded));
                if (!lRetour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(lRetour);
                    IsTravailEnCours = false;
                    return;
                }
            }
            catch (Exception lException)
            {
                IsTravailEnCours = false;
                Journal.EcrireException(lException);
                Prompt.ShowException(lException);
            }
        }

        private IRetourAvecErreur RunModele(Modele pModele)
        {
            var lUtilisateur = _lObjetBinded.GetSourceProjetClient().UtilisateurLogged;
            string pLogin = lUtilisateur.Identifiant;
            string pPwd = string.Empty;
            string pLibelle = Traduction.rs_ETLSurOrdre;
            var jeton = new Jeton(_lObjetBinded.GetSourceProjetClient().Nom, GestionUtilisateursHelper.GetNomAffiched(lUtilisateur), MyKernel.RUI.Commun.EditeurRUI.Produit);
            _lClientService = new ServiceETLClient(this, _lObjetBinded.GetSourceProjetClient().Configuration, jeton);
            var lRetourListeETL = MyETL.Engine.Moteur.LanceurETL.PreparerMiseAJourIndex(new List<Modele>() { pModele }, _lObjetBinded.GetSourceProjetClient(), _lClientService, false, -1, EnumParallelisation.Task, (ConnexionBaseDeDonnee)_lObjetBinded.ConnexionBaseDeDonnees.ObjetBinded, pLogin, pPwd, pLibelle, String.Empty, string.Empty, null, string.Empty, jeton,_lObjetBinded.ObjetBinded.DossierDestinationServeur);
            if (!lRetourListeETL.IsOperationReussie)
            {
                return lRetourListeETL;
            }
            var lIdEtl = lRetourListeETL.Retour.Item1;
            if (lRetourListeETL.Retour.Item2.Any())
            {
                return new RetourAvecErreur(false, Traduction.rs_UnETLEstEnCoursVeuillezRenouvelerOperation);
            }
            return MyETL.Engine.Moteur.LanceurETL.LancerMiseAJourIndex(_lClientService, lIdEtl);
        }

        protected override void CloseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsTravailEnCours)
                {
                    return;
                }
                _lClientService?.Dispose();
                base.CloseClick(sender, e);
            }
            catch (Exception lException)
            {
                Journal.EcrireException(lException);
                Prompt.ShowException(lException);
            }
        }

        #endregion //Méthodes

        #region Callback
        public void CallBack_LancerMiseAJourIndex(int pIdEtl, string pNomModele, string pLogin, string pLibelle)
        {
        }

        public void CallBack_MiseAJourIndexTermined(int pIdEtl, string pNomModele, string pLogin, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression pEtapeProgression, string pMessage, string pDetail, string pPath)
        {
            IsTravailEnCours = false;
            Message = pMessage;
            Detail = pDetail;
        }

        public void CallBack_EtatETL(int pIdEtl, string pNomModele, string pLogin, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression pEtapeProgression, int pTotalLue, int pTotalEcrite, int pTotalRejete, MyKernel.BI.Classe.Jeton jeton, string pStatutLibelle, System.Nullable<MyKernel.BI.BI.Classe.LogDetailErreur> logDetailErreur)
        {
        }

        public void CallBack_MettreAJourNombreLigne(int pIdEtl, string pNomModele, string pLogin, MyKernel.BI.BI.Classe.MessageRessource pRowType, int pLue, int pJoin, int pEcrite, int pRejete, int pUpdate, string pRejeteDetail, MyKernel.BI.Classe.Jeton jeton)
        {
        }

        public void CallBack_LancerETL(int pIdEtl, string pNomETL, MyKernel.BI.Classe.Jeton jeton, string pLibelle, DateTime kDateDebut, string pPath)
        {
        }

        public void CallBack_ETLTermined(int pIdEtl, string pNomETL, MyKernel.BI.Classe.Jeton jeton, string pLibelle, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression pEtapeProgression)
        {
        }

        public void CallBack_LancerModele(int pIdEtl, string pNomModele, string pLogin, DateTime pDateApplicationRefDebut, string pLibelle, string pPath, MyKernel.BI.Classe.Jeton jeton)
        {
        }

        public void CallBack_ModeleTermined(int pIdEtl, string pNomModele, string pLogin, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression pEtapeProgression, string pPath, MyKernel.BI.Classe.Jeton jeton)
        {
        }
        #endregion

        #region IComponentConnector
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MyData;component/vue/modele/myetl/etl/formlancermodele.xaml", System.UriKind.Relative);

#line 1 "..\..\..\Vue\Modele\MyETL\ETL\FormLancerModele.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);

#line default
#line hidden
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
        #endregion
    }
}
