using MyKernel.RUI.VueModele;
using System.Linq;
using MyTableur.FW.FW.Interface;
using MyBuilder.RUI.Classe;
using System.Collections.ObjectModel;
using MyTableur.FW.FW.MyEnum;
using MyCore.FW.Helper;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Les proprietes d'une jauge
    /// </summary>
    public sealed class ProprieteJaugeDC : ProprieteVueModeleIsValideBase
    {
        /// <summary>
        /// Le report
        /// </summary>
        private readonly ReportVM mIdReport;

        /// <summary>
        /// Indique si est un colonne avec jauge
        /// </summary>
        private readonly bool mIsPreference;

        /// <summary>
        /// Indique si sur un colonne
        /// </summary>
        private bool mIsSurUneColonne;

        /// <summary>
        /// Le format
        /// </summary>
        private readonly FormatGraphiqueDC mFormat;

        /// <summary>
        /// Position titre
        /// </summary>
        private EnumPositionTitreGraphique mPositionTitre;

        /// <summary>
        /// Les items positions
        /// </summary>
        private readonly MyObservableNommableValeurCollection<EnumPositionGraphique> mPositions;

        /// <summary>
        /// Les items position des titres
        /// </summary>
        private readonly MyObservableNommableValeurCollection<EnumPositionTitreGraphique> mListePositionTitre;

        /// <summary>
        /// Les items types de jauge
        /// </summary>
        private readonly ObservableCollection<ItemListeVM<EnumTypeJauge>> mItemsTypesJauge;

        public bool IsPositionAAffiched = true;

        /// <summary>
        /// Nom de la propriete SelectedPosition
        /// </summary>
        private static readonly string PROPRIETE_SELECTED_POSITION = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.SelectedPosition);

        /// <summary>
        /// Position
        /// </summary>
        private NommableValeurVM<EnumPositionGraphique> mItemPosition;

        /// <summary>
        /// Nom de la propriete SelectedNommablePositionTitre
        /// </summary>
        private static readonly string PROPRIETE_SELECTED_POSITION_TITRE = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.SelectedNommablePositionTitre);

        /// <summary>
        /// Libelle titre
        /// </summary>
        private string mTitreGraphe;

        /// <summary>
        /// Nom de la propriete TitreJauge
        /// </summary>
        private static readonly string PROPRIETE_TITRE_JAUGE = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.TitreJauge);

        /// <summary>
        /// Nom de la propriete IsTitreJaugeEnabled
        /// </summary>
        private static readonly string PROPRIETE_IS_TITRE_JAUGE_ENABLED = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.IsTitreJaugeEnabled);

        /// <summary>
        /// Execution graphe
        /// </summary>
        private readonly bool mIsExecuterAvecGraphe;

        /// <summary>
        /// Le type de jauge
        /// </summary>
        private EnumTypeJauge mSelectedTypeJauge;

        /// <summary>
        /// Nom de la propriete SelectedTypeJaugeProprietes
        /// </summary>
        private static readonly string PROPRIETE_SELECTED_TYPE_JAUGE_CHANGER = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.SelectedTypeJaugeProprietes);

        /// <summary>
        /// La valeur de la hauteur
        /// </summary>
        private int mHauteur;

        /// <summary>
        /// Nom de la propriete Hauteur
        /// </summary>
        private static readonly string PROPRIETE_HAUTEUEUR_LARGEUR = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.Hauteur);

        /// <summary>
        /// La valeur de la largeur
        /// </summary>
        private int mLargeur;

        /// <summary>
        /// Nom de la propriete Largeur
        /// </summary>
        private static readonly string PROPRIETE_LARGEUR = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.Largeur);

        /// <summary>
        /// Est conserve les proportions
        /// </summary>
        private bool mIsConserverProportion;

        /// <summary>
        /// Nom de la propriete IsConserverProportion
        /// </summary>
        private static readonly string PROPRIETE_IS_CONSERVER_PROPORTION = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.IsConserverProportion);

        /// <summary>
        /// Le ratio
        /// </summary>
        private double mRatio;

        /// <summary>
        /// Ajuster la taille
        /// </summary>
        private bool mIsAjusterTaille;

        /// <summary>
        /// Nom de la propriete IsAjusterTaille
        /// </summary>
        private static readonly string PROPRIETE_IS_AJUSTER_TAILLE = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.IsAjusterTaille);

        /// <summary>
        /// Affichage
        /// </summary>
        private EnumAffichageJauge mAffichageJauge;

        /// <summary>
        /// Nom de la propriete SelectedAffichage
        /// </summary>
        private static readonly string PROPRIETE_SELECTED_AFFICHAGE = ReflexionHelper<ProprieteJaugeDC>.GetNomMembreAvecAjout(x => x.SelectedAffichage);

        /// <summary>
        /// Les items affichages
        /// </summary>
        private readonly MyObservableNommableValeurCollection<EnumAffichageJauge> mAffichageValeurPourcent;

        /// <summary>
        /// Builds the settings from the stored gauge. The order matters: the choice lists are
        /// filled before anything selects from them, and the stored values are applied last so they
        /// replace the defaults chosen on the way.
        /// </summary>
        internal ProprieteJaugeDC(BI.BI.Classe.ProprieteJauge jauge, IReadOnlyFormat format, ReportVM idReport, bool isPreference)
        {
            mIdReport = idReport;
            mIsPreference = isPreference;
            mIsExecuterAvecGraphe = jauge.IsExecuterAvecGraphe;
            mFormat = new FormatGraphiqueDC(jauge, format, idReport);

            mPositions = new MyObservableNommableValeurCollection<EnumPositionGraphique>(EnumPositionGraphiqueHelper.Positions.ToList(),
                                                                                         EnumPositionGraphiqueHelper.GetLibelle);

            // Position starts on Droite and is never read from the gauge, so every new instance
            // shows that position.
            mItemPosition = Positions.First(x => x.Valeur == EnumPositionGraphique.Droite);

            mListePositionTitre = new MyObservableNommableValeurCollection<EnumPositionTitreGraphique>(GraphicTitlePositionCatalog.GetPositions().ToList(),
                                                                                                       EnumPositionTitreGraphiqueHelper.GetLibelle);

            // Going through the setter raises change notifications for the default Dessus. Line
            // 190 then overwrites mPositionTitre with the stored value.
            SelectedNommablePositionTitre = ListePositionTitre.First(x => x.Valeur == EnumPositionTitreGraphique.Haut);

            mAffichageValeurPourcent = new MyObservableNommableValeurCollection<EnumAffichageJauge>(EnumAffichageJaugeHelper.Affichages.ToList(),
                                                                                                    EnumAffichageJaugeHelper.GetLibelle);

            mItemsTypesJauge = new ObservableCollection<ItemListeVM<EnumTypeJauge>>(EnumTypeJaugeHelper.Types.Select(x => new ItemListeVM<EnumTypeJauge>(x, () => EnumTypeJaugeHelper.GetLibelle(x))).ToList());

            mSelectedTypeJauge = jauge.TypeJauge;
            mPositionTitre = jauge.PositionTitreGraphe;
            mTitreGraphe = jauge.TitreGraphe;
            // Height and width are written to the fields directly, so no proportion is applied and
            // no notification is raised while loading.
            mHauteur = jauge.HauteurGraphe;
            mLargeur = jauge.LargeurGraphe;
            IsAjusterTaille = jauge.IsAjusterTaille;
            // When this is true, the setter computes a ratio from the loaded width and height.
            // SetRatio on the next line then replaces it with the stored proportion, so the stored
            // proportion is the one kept.
            IsConserverProportion = jauge.IsConserverProportion;
            SetRatio(jauge.Proportion);
            mAffichageJauge = jauge.AffichageValeur;
            // Always ends with the flag false, whatever the gauge holds.
            SetSuspendProportion(false);
        }

        /// <summary>
        /// Indique si est un colonne avec jauge
        /// </summary>
        public bool IsPreference
        {
            get { return mIsPreference; }
        }

        /// <summary>
        /// Returns the value held by mIsSurUneColonne, which the constructor sets to false.
        /// </summary>
        internal bool GetSuspendProportion()
        {
            return mIsSurUneColonne;
        }

        private void SetSuspendProportion(bool value)
        {
            mIsSurUneColonne = value;
        }

        /// <summary>
        /// Le format
        /// </summary>
        public FormatGraphiqueDC Format
        {
            get { return mFormat; }
        }

        /// <summary>
        /// Les items positions
        /// </summary>
        public MyObservableNommableValeurCollection<EnumPositionGraphique> Positions
        {
            get { return mPositions; }
        }

        /// <summary>
        /// Les items position des titres
        /// </summary>
        public MyObservableNommableValeurCollection<EnumPositionTitreGraphique> ListePositionTitre
        {
            get { return mListePositionTitre; }
        }

        /// <summary>
        /// Les items types de jauge
        /// </summary>
        public ObservableCollection<ItemListeVM<EnumTypeJauge>> ItemsTypesJauge
        {
            get { return mItemsTypesJauge; }
        }

        /// <summary>
        /// Position
        /// </summary>
        public NommableValeurVM<EnumPositionGraphique> SelectedPosition
        {
            get { return mItemPosition; }
            set
            {
                mItemPosition = value;
                OnPropertyChanged(PROPRIETE_SELECTED_POSITION);
            }
        }

        /// <summary>
        /// Position titre
        /// </summary>
        public NommableValeurVM<EnumPositionTitreGraphique> SelectedNommablePositionTitre
        {
            // First throws if no item in the list has mPositionTitre as its value, so every
            // position stored here must appear in ListePositionTitre.
            get { return ListePositionTitre.First(EstTitrePosition); }

            set
            {
                // IsTitreJaugeEnabled depends on mPositionTitre, which is why it is notified
                // together with the selection.
                mPositionTitre = value.Valeur;
                OnPropertyChanged(PROPRIETE_SELECTED_POSITION_TITRE);
                OnPropertyChanged(PROPRIETE_IS_TITRE_JAUGE_ENABLED);
            }
        }

        /// <summary>
        /// Libelle titre
        /// </summary>
        public string TitreJauge
        {
            get { return mTitreGraphe; }
            set
            {
                // A title that was empty before this change switches the position to Forcer.
                if (string.IsNullOrEmpty(mTitreGraphe))
                {
                    mPositionTitre = EnumPositionTitreGraphique.Forcer;
                }

                // This test comes after the one above, so setting an empty title always ends on
                // Aucune, even when the old title was empty as well.
                if (string.IsNullOrEmpty(value))
                {
                    mPositionTitre = EnumPositionTitreGraphique.Aucun;
                }

                mTitreGraphe = value;
                OnPropertyChanged(PROPRIETE_TITRE_JAUGE);
                OnPropertyChanged(PROPRIETE_SELECTED_POSITION_TITRE);
                OnPropertyChanged(PROPRIETE_IS_TITRE_JAUGE_ENABLED);
            }
        }

        /// <summary>
        /// Titre jauge
        /// </summary>
        public bool IsTitreJaugeEnabled
        {
            // The title can be edited for any position except Aucune.
            get { return mPositionTitre != EnumPositionTitreGraphique.Aucun; }
        }

        /// <summary>
        /// Execution graphe
        /// </summary>
        internal bool GetExecutesWithGraph()
        {
            return mIsExecuterAvecGraphe;
        }

        /// <summary>
        /// Le type de jauge
        /// </summary>
        internal EnumTypeJauge GetTypeJauge()
        {
            return mSelectedTypeJauge;
        }

        /// <summary>
        /// Picking a different type resets the size to that type's preset. Picking the same type
        /// leaves the size alone, and a value outside the three cases throws.
        /// </summary>
        private void SetSelectedType(EnumTypeJauge value)
        {
            if (value != mSelectedTypeJauge)
            {
                switch (value)
                {
                    case EnumTypeJauge.Droite:
                        // Height is set before width, and both go through their setters. With
                        // proportions kept, the last setter decides the height. For example, with
                        // a ratio of 2.0, Hauteur 200 first gives a width of 400, then Largeur 250
                        // sets the height to round(250 / 2.0) = 125.
                        Hauteur = 200;
                        Largeur = 250;
                        break;
                    case EnumTypeJauge.Gauche:
                        Hauteur = 100;
                        Largeur = 400;
                        break;
                    case EnumTypeJauge.Haut:
                        Hauteur = 300;
                        Largeur = 150;
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException(nameof(value));
                }
            }

            // The type is stored only after the size, so the switch above is not reached again for
            // the same value.
            mSelectedTypeJauge = value;
        }

        /// <summary>
        /// Jauge selection
        /// </summary>
        public ItemListeVM<EnumTypeJauge> SelectedTypeJaugeProprietes
        {
            // Returns null when no item matches the current type.
            get { return mItemsTypesJauge.FirstOrDefault(EsTypeJauge); }
            set
            {
                SetSelectedType(value.Item);
                OnPropertyChanged(PROPRIETE_SELECTED_TYPE_JAUGE_CHANGER);
            }
        }

        /// <summary>
        /// Hauteur
        /// </summary>
        public int Hauteur
        {
            // The ratio is width divided by height. The width follows the height. For example, a
            // ratio of 1.25 with Hauteur 200 gives Largeur round(250.0) = 250.
            get { return mHauteur; }
            set
            {
                mHauteur = value;
                if (mIsConserverProportion)
                {
                    // Math.Round rounds to even by default, so a product of 62.5 becomes 62.
                    mLargeur = (int)System.Math.Round(value * GetProportion());
                    OnPropertyChanged(PROPRIETE_LARGEUR);
                }

                OnPropertyChanged(PROPRIETE_HAUTEUEUR_LARGEUR);
            }
        }

        /// <summary>
        /// Largeur
        /// </summary>
        public int Largeur
        {
            // The reverse of Hauteur: the height follows as width divided by ratio. For example,
            // Largeur 300 with a ratio of 1.25 gives Hauteur 240.
            get { return mLargeur; }
            set
            {
                mLargeur = value;
                if (mIsConserverProportion)
                {
                    mHauteur = (int)System.Math.Round(value / GetProportion());
                    // The height changes only through its field, so the Hauteur setter does not
                    // run and no loop arises between the two sizes.
                    OnPropertyChanged(PROPRIETE_HAUTEUEUR_LARGEUR);
                }

                OnPropertyChanged(PROPRIETE_LARGEUR);
            }
        }

        /// <summary>
        /// Obtient le ratio
        /// </summary>
        internal double GetProportion()
        {
            return mRatio;
        }

        /// <summary>
        /// Setter du ratio
        /// </summary>
        private void SetRatio(double ratio)
        {
            mRatio = ratio;
        }

        /// <summary>
        /// Conserver les proportions
        /// </summary>
        public bool IsConserverProportion
        {
            get { return mIsConserverProportion; }
            // Turning the flag on captures the current shape as the ratio. Turning it off keeps
            // the last ratio unchanged.
            set
            {
                mIsConserverProportion = value;
                if (value)
                {
                    // The float cast avoids integer division. 250 / 200 gives 1.25 here instead of
                    // 1.
                    SetRatio(Largeur / (float)Hauteur);
                }

                OnPropertyChanged(PROPRIETE_IS_CONSERVER_PROPORTION);
            }
        }

        /// <summary>
        /// Ajuster la taille
        /// </summary>
        public bool IsAjusterTaille
        {
            get { return mIsAjusterTaille; }
            set
            {
                mIsAjusterTaille = value;
                OnPropertyChanged(PROPRIETE_IS_AJUSTER_TAILLE);
            }
        }

        /// <summary>
        /// Affichage
        /// </summary>
        public NommableValeurVM<EnumAffichageJauge> SelectedAffichage
        {
            // Returns null when no item matches the current display mode.
            get { return AffichageValeurPourcent.FirstOrDefault(EsAffichage); }
            set
            {
                // A null selection is ignored, and the previous display mode stays in place.
                if (value is not null)
                {
                    mAffichageJauge = value.Valeur;
                    OnPropertyChanged(PROPRIETE_SELECTED_AFFICHAGE);
                }
            }
        }

        /// <summary>
        /// Les items affichages
        /// </summary>
        public MyObservableNommableValeurCollection<EnumAffichageJauge> AffichageValeurPourcent
        {
            get { return mAffichageValeurPourcent; }
        }

        /// <summary>
        /// The undo/redo entry is given this instance and the report.
        /// </summary>
        internal MyKernel.RUI.UndoRedo.UndoRedoBase CreateUndoRedo()
        {
            return new ReportGaugeUndoRedo(this, mIdReport);
        }

        /// <summary>
        /// Indique si l'item correspond a la position du titre
        /// </summary>
        private bool EstTitrePosition(NommableValeurVM<EnumPositionTitreGraphique> titre)
        {
            return titre.Valeur == mPositionTitre;
        }

        private bool EsTypeJauge(ItemListeVM<EnumTypeJauge> item)
        {
            return item.Item == GetTypeJauge();
        }

        /// <summary>
        /// Indique si l'item correspond a l'affichage
        /// </summary>
        private bool EsAffichage(NommableValeurVM<EnumAffichageJauge> titre)
        {
            return titre.Valeur == mAffichageJauge;
        }
    }
}
