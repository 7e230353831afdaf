/*
 * Base view model for editing the formula of a calculated field against the fields of a model. The
 * constructor builds the second field tree (Champs2) from the model and marks the edited field
 * unusable there. Derived classes supply the first tree (Champs1) and the value-viewing commands.
 * Double-clicking a field inserts its bracketed name into the formula, and the search text is
 * applied to both trees. GetFormule, GetProprieteFormuleDC and CreerUndoRedoPourModification all
 * work from the editor text after translating field identifiers to names, using an identifier
 * generator built from the model, so the model must also be an IChampOwner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyException.FW.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.RUI.VueModele.Commandes;
using MyTranslation.FW.MyEnum;
using MyTranslation.FW;
using GalroVik.RUI.Composant.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Moteur.MyEnum;
using GalroVik.FW;
using System.ComponentModel.DataAnnotations;
using GalroVik.RUI.Helper;
using Microsoft.Win32;
using System.Windows.Controls;
using MyCore.FW;
using ICSharpCode.AvalonEdit.Rendering;
using GalroVik.RUI.VueModele.Classe;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Subclasses provide Champs1 and both value-viewing command pairs; TexteRecherche reads
    /// Champs1, so it must be non-null before the search text is set.
    /// </summary>
    public abstract class InterpreteurFormuleChampBaseDC : InterpreteurFormuleBaseDC
    {
        /// <summary>
        /// Field being edited; its Identifiant is excluded from double-click insertion and from the
        /// descriptions, and its Champs2 entry is disabled.
        /// </summary>
        protected readonly IProprieteChampCalculedVM<Champ> _ChampVM;
        /// <summary>
        /// Model the fields come from; it is cast to IChampOwner in the constructor, and tested for
        /// ModeleFichier to pick initial fields and regional number and date formats.
        /// </summary>
        protected readonly IModeleSource _Modele;

        private String _HeaderChamps1;
        private ObservableCollectionAddRange<SelectedChampBaseVM> _ChampsFiltred1;
        private String _HeaderChamps2;
        private ObservableCollection<SelectedChampBaseVM> _Champs2;
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled by
        /// FiltrerChampsRecherche, so bindings keep the same instance.
        /// </summary>
        private readonly ObservableCollection<SelectedChampBaseVM> _ChampsFiltred2;
        /// <summary>
        /// True when Champs2 lists model fields rather than destination fields, the inverse of
        /// isLibelleChampsDestination.
        /// </summary>
        private readonly Boolean _HasTabModele;
        private string _TexteRecherche;
        /// <summary>
        /// Name passed to OnPropertyChanged for TexteRecherche, computed once per type from the
        /// member expression.
        /// </summary>
        private static readonly string TexteRechercheKey = MyCore.FW.Helper.ReflexionHelper<InterpreteurFormuleChampBaseDC>.GetNomMembreAvecAjout(c => c.TexteRecherche);
        private ICommand _ChampDoubleCliqueCommand;
        private ICommand _VoirValeursChamps1Command;
        private ICommand _VoirValeursChamps2Command;

        public abstract ObservableCollection<SelectedChampBaseVM> Champs1 { get; }
        protected abstract Boolean VoirValeursChamps1CanExecute();
        protected abstract void VoirValeursChamps1Execute();
        protected abstract void VoirValeursChamps2Execute();
        protected abstract Boolean VoirValeursChamps2CanExecute();

        /// <summary>
        /// The base receives the formula with identifiers, while GetProprieteFormuleDC gives the
        /// text with names. RemplirChampsModele is virtual and runs here, so an override executes
        /// before any derived constructor body and cannot rely on fields set there. When
        /// isRemplirChampsModele is false, Champs2 starts empty.
        /// </summary>
        protected InterpreteurFormuleChampBaseDC(IProprieteChampCalculedVM<Champ> champ, Boolean isChampInitiaux, Boolean isFiltrerChampsMasqued,
            IModeleSource modele, UndoRedoManager undoRedoManager, Boolean isLibelleChampsDestination, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, ElementsTableur elementsTableur, Boolean isAutoriserPreviousRecord, Boolean isRemplirChampsModele)
            : base(champ.TexteFormuleAvecIdentifiant, champ.Langue, undoRedoManager, tableCorrespondanceOwner, elementsTableur, isAutoriserPreviousRecord)
        {
            _Modele = modele;
            _ChampVM = champ;
            // Direct cast: a model that is not an IChampOwner throws InvalidCastException here.
            GenerateurIdentifiantChamp = new ContainerGenerateurIdentifiantChamp((IChampOwner)modele);

            List<ChampBase> mySelectedChamp2 = new List<ChampBase>();
            if (isRemplirChampsModele)
            {
                RemplirChampsModele(isChampInitiaux, mySelectedChamp2, isFiltrerChampsMasqued);
            }
            _HasTabModele = !isLibelleChampsDestination;
            HeaderChamps2 = isLibelleChampsDestination ? MyTranslation.FW.Traduction.rs_Destination : MyTranslation.FW.Traduction.rs_Modele;
            Champs2 = new ObservableCollection<SelectedChampBaseVM>(SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(mySelectedChamp2));
            _ChampsFiltred2 = new ObservableCollection<SelectedChampBaseVM>();
            // Lors de la modification d'un champ, on ne peut pas modifier le champ lui-meme.
            GererChampsEnabled(true);
            // The whole tree is searched by identifiant; when no entry matches, every field stays
            // enabled from the previous step.
            SelectedChampVM myChampAModifier = MyObservableChampBaseCollectionHelper.EnumererArbre(Champs2).OfType<SelectedChampVM>().GetByIdentifiant(champ.Identifiant);
            if (myChampAModifier != null)
            {
                myChampAModifier.IsEnabled = false;
            }
        }
        public String HeaderChamps1
        {
            get { return _HeaderChamps1; }
            protected set { _HeaderChamps1 = value; }
        }
        public ObservableCollectionAddRange<SelectedChampBaseVM> ChampsFiltred1
        {
            get { return _ChampsFiltred1; }
            protected set { _ChampsFiltred1 = value; }
        }

        public String HeaderChamps2
        {
            get { return _HeaderChamps2; }
            protected set { _HeaderChamps2 = value; }
        }
        public ObservableCollection<SelectedChampBaseVM> Champs2
        {
            get { return _Champs2; }
            protected set
            {
                _Champs2 = value;
            }
        }
        public ObservableCollection<SelectedChampBaseVM> ChampsFiltred2
        {
            get { return _ChampsFiltred2; }
        }

        public Boolean HasTabModele
        {
            get { return _HasTabModele; }
        }

        protected override ProprieteFormuleDC GetProprieteFormuleDC()
        {
            // The display text uses field names, and GetDescriptionNommed leaves the edited field
            // out of the descriptions.
            return new ProprieteFormuleDC(_ChampVM.TexteFormuleAvecNomChamp, _ChampVM.Langue, GetDescriptionNommed(), GenerateurIdentifiantChamp);
        }

        public override IRetourAvecErreur<FormuleBase> GetFormule()
        {
            // Only a ModeleFichier supplies regional number and date formats; for any other model
            // both are passed as null.
            ModeleFichier myModeleFichier = _Modele as ModeleFichier;
            // The editor text holds identifiers, so it is translated to names before
            // interpretation, using the editor language and the previous-record setting given at
            // construction.
            return Interpreteur.Interpreter(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(FormuleColorised.Formule, FormuleColorised.Langue), GenerateurIdentifiantChamp, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner), Langue, _IsAutoriserPreviousRecord, GenerateurIdentifiantChamp, null, null, myModeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(myModeleFichier) : null, myModeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(myModeleFichier) : null, null);
        }

        /// <summary>
        /// Only SelectedChampVM entries are changed; group entries keep their own IsEnabled.
        /// </summary>
        private void GererChampsEnabled(Boolean cEstEnabled)
        {
            foreach (SelectedChampVM selectedChid in MyKernel.RUI.VueModele.Helper.MyObservableChampBaseCollectionHelper.EnumererArbre(Champs2).OfType<SelectedChampVM>())
            {
                selectedChid.IsEnabled = cEstEnabled;
            }
        }
        public string TexteRecherche
        {
            get { return _TexteRecherche; }
            // Rechercher runs on both trees before the change is raised; ChampsFiltred2 is not
            // touched here and changes only when FiltrerChampsRecherche is called.
            set
            {
                _TexteRecherche = value;
                Champs1.Rechercher(_TexteRecherche, false);
                Champs2.Rechercher(_TexteRecherche, false);
                OnPropertyChanged(TexteRechercheKey);
            }
        }
        public ICommand ChampDoubleCliqueCommand
        {
            // Created on first read and then reused, so every binding gets the same command
            // instance.
            get { return _ChampDoubleCliqueCommand ?? (_ChampDoubleCliqueCommand = new DelegateCommand<SelectedChampVM>(ChampDoubleCliqueExecute)); }
        }
        protected virtual void ChampDoubleCliqueExecute(SelectedChampVM parametre)
        {
            // Null parameters and the edited field itself are ignored, so a double-click never
            // inserts a reference to the field being edited; otherwise the identifier becomes a
            // name wrapped in brackets before insertion.
            if (parametre != null && !Object.Equals(_ChampVM.Identifiant, parametre.Identifiant))
            {
                this.InsererFormule(MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(parametre.Identifiant, GenerateurIdentifiantChamp).AjouterCrochet());
            }
        }

        public ICommand VoirValeursChamps1Command
        {
            get { return _VoirValeursChamps1Command ?? (_VoirValeursChamps1Command = new DelegateCommand(VoirValeursChamps1Execute, VoirValeursChamps1CanExecute)); }
        }
        public ICommand VoirValeursChamps2Command
        {
            get { return _VoirValeursChamps2Command ?? (_VoirValeursChamps2Command = new DelegateCommand(VoirValeursChamps2Execute, VoirValeursChamps2CanExecute)); }
        }

        protected virtual IEnumerable<IDescriptionNommed> GetDescriptionNommed()
        {
            // Walks the whole Champs2 tree, drops the edited field, and keeps only bound Champ
            // objects, so groups fall out through OfType; each remaining field is wrapped with the
            // shared generator and correspondence table.
            return MyObservableChampBaseCollectionHelper.EnumererArbre(Champs2).Where(t => t.Identifiant != _ChampVM.Identifiant).Select(t => t.ObjetBinded).OfType<Champ>().Select(c => new ChampDescriptionNommed(c, GenerateurIdentifiantChamp, _TableCorrespondanceOwner));
        }

        public virtual void FiltrerChampsRecherche()
        {
            // A null or empty search leaves the list empty rather than showing every field;
            // otherwise each matching node, at any depth, is added to one flat list.
            ChampsFiltred2.Clear();
            if (!String.IsNullOrEmpty(TexteRecherche))
            {
                ChampsFiltred2.AddRange(MyObservableChampBaseCollectionHelper.EnumererArbre(Champs2).Where(r => r.IsMatchRecherche(TexteRecherche, false)));
            }
        }

        protected virtual void RemplirChampsModele(Boolean isChampInitiaux, List<ChampBase> liste, Boolean isFiltrerChampsMasqued)
        {
            // With initial fields, liste gets up to two groups: the model's source fields when the
            // model is a ModeleFichier, then the destination fields. Without them, the destination
            // fields are added at top level.
            List<ChampBase> myScope;
            if (isChampInitiaux)
            {
                ModeleFichier myModele = _Modele as ModeleFichier;
                if (myModele != null)
                {
                    ChampGroupe myChampInitiaux = new ChampGroupe(Traduction.rs_ChampInitiaux, Traduction.rs_ChampInitiaux, null, myModele);
                    myChampInitiaux.Liste.AddRange(myModele.ChampsSource);
                    liste.Add(myChampInitiaux);
                }

                ChampGroupe galroVik = new ChampGroupe(Traduction.rs_Champ, Traduction.rs_Champs, null, (IChampOwner)_Modele);
                myScope = _Modele.ChampsDestinations().Select(c => c as ChampBase).ToList();
                if (isFiltrerChampsMasqued)
                {
                    // The loop runs over a ToList snapshot, so removing from a parent's Liste or
                    // from myScope does not disturb the enumeration.
                    foreach (ChampBase champ in ChampHelper.EnumererArbreChamp(myScope).ToList())
                    {
                        if (!champ.IsVisible)
                        {
                            // A hidden field leaves its parent group when it has one, else the
                            // top-level list; removing a hidden group also drops its children from
                            // the result.
                            if (champ.Parent != null)
                            {
                                champ.Parent.Liste.Remove(champ);
                            }
                            else
                            {
                                myScope.Remove(champ);
                            }
                        }
                    }
                }
                // Every remaining group is opened so the destination tree shows expanded inside
                // its enclosing group.
                ChampHelper.EnumererArbreChamp(myScope).OfType<ChampGroupe>().ForEach(t => t.IsOuvert = true);
                galroVik.Liste.AddRange(myScope);
                liste.Add(galroVik);
            }
            else
            {
                myScope = _Modele.ChampsDestinations().Select(c => c as ChampBase).ToList();
                if (isFiltrerChampsMasqued)
                {
                    foreach (ChampBase champ in ChampHelper.EnumererArbreChamp(myScope).ToList())
                    {
                        if (!champ.IsVisible)
                        {
                            if (champ.Parent != null)
                            {
                                champ.Parent.Liste.Remove(champ);
                            }
                            else
                            {
                                myScope.Remove(champ);
                            }
                        }
                        else if (champ is Champ c)
                        {
                            // Only in this branch, and only when hidden fields are filtered, each
                            // visible Champ regenerates its formula through GenererFormule(false).
                            c.GenererFormule(false);
                        }
                    }
                }
                // On étend tous les groupes de champs.
                ChampHelper.EnumererArbreChamp(myScope).OfType<ChampGroupe>().ForEach(t => t.IsOuvert = true);
                liste.AddRange(myScope);
            }
        }

        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            // The update action receives the interpreted formula together with the edited field,
            // this editor, the model and the execution type.
            IRetourAvecErreur<FormuleBase> result = GetFormule();
            return new CalculatedFieldUpdateAction(_ChampVM, this, result.Retour, _Modele, GetTypeExecution());
        }
        protected override Boolean IsTraductionSqlPossible()
        {
            // The model decides whether SQL translation is possible for this editor's execution
            // type.
            return _Modele.IsTraductionSQLPossible(GetTypeExecution());
        }
    }
}
