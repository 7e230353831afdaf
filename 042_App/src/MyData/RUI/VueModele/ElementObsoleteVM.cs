using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Défini un élément visualisé est validé comme obsolète
    /// </summary>
    public sealed class ElementObsoleteVM : SelectedBaseVM<IElementObsolete>, IMyGroupe<ElementObsoleteVM, ElementObsoleteVM, ObservableCollection<ElementObsoleteVM>>,
                                            IMyComposite<ElementObsoleteVM, ElementObsoleteVM, ObservableCollection<ElementObsoleteVM>>, IReadOnlyCollection<ElementObsoleteVM>
                                            , IMyCompositeVM, IMyGroupeVM
    {
        private readonly RegleBase _RegleElementObsolete;
        /// <summary>
        /// Règle sur le modèle, champ.
        /// </summary>
        public RegleBase RegleElementObsolete
        {
            get
            {
                return _RegleElementObsolete;
            }
        }

        private readonly RegleElementObsoleteInvisible _RegleElementObsoleteInvisible;
        /// <summary>
        /// Règle sur le champ invisible.
        /// </summary>
        public RegleElementObsoleteInvisible RegleElementObsoleteInvisible
        {
            get
            {
                return _RegleElementObsoleteInvisible;
            }
        }

        /// <summary>
        /// Nom de la propriété <see cref="IsObsolete"/>.
        /// </summary>
        private static readonly string IsObsoletePropertyName = ReflexionHelper<ElementObsoleteVM>.GetNomMembreAvecAjout<bool>(e => e.IsObsolete);
        /// <summary>
        /// Nom de la propriété <see cref="IsInvisible"/>.
        /// </summary>
        private static readonly string IsInvisiblePropertyName = ReflexionHelper<ElementObsoleteVM>.GetNomMembreAvecAjout<bool>(e => e.IsInvisible);

        #region Constructeur

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="pObsolete"><see cref="IElementObsolete"/></param>
        /// <param name="pParent"><see cref="ElementObsoleteVM"/></param>
        /// <param name="pSelecteur"><see cref="ISelecteur"/>.</param>
        internal ElementObsoleteVM(IElementObsolete pObsolete, ElementObsoleteVM pParent, ISelecteur pSelecteur) : base(pObsolete, pSelecteur)
        {
            // Only two kinds of element are handled: a Champ, or anything else, which is cast to
            // Modele. Any other IElementObsolete makes the cast throw.
            Champ lChamps = pObsolete as Champ;

            if (lChamps != null)
            {
                // A field is a leaf and has no children.
                _Liste = new ObservableCollection<ElementObsoleteVM>();
                _RegleElementObsolete = new RegleChampObsolete(lChamps, null, null);
            }
            else
            {
                Modele lModele = (Modele)pObsolete;
                // All Champ entries in the model's field tree are collected, and only obsolete
                // ones become children, each with this model as its parent. Non-obsolete fields
                // never appear.
                _Liste = new ObservableCollection<ElementObsoleteVM>(ChampHelper.EnumererArbreChamp(lModele.ChampDestinations).OfType<Champ>().Select(e => e).Where(e => e.Obsolescence.IsObsolete).Select(e => new ElementObsoleteVM(e, this, pSelecteur)));
                _RegleElementObsolete = new RegleModeleObsolete(lModele);
            }

            // The parent is set before the rule is checked, so the parent is already in place when
            // the rule runs.
            _Parent = pParent;
            // The obsolescence rule is checked once, at construction. Later data changes are not
            // checked again here.
            RegleElementObsolete.Verifier();
            Regles.Add(RegleElementObsolete);

            // The invisibility rule is built for both fields and models.
            _RegleElementObsoleteInvisible = new RegleElementObsoleteInvisible(pObsolete);
            Regles.Add(RegleElementObsoleteInvisible);
        }

        #endregion Constructeur

        /// <summary>
        /// Nom de l'élément.
        /// </summary>
        public string Nom
        {
            get
            {
                return ObjetBinded.Nom;
            }
        }
        /// <summary>
        /// Champ vrai si l'élément est un champ.
        /// </summary>
        public bool IsChamp
        {
            get
            {
                return ObjetBinded is Champ;
            }
        }

        /// <summary>
        /// Le type du champ.
        /// </summary>
        public EnumTypeComposeChampVM TypeAvecAgregation
        {
            get
            {
                // A model gives the default enum value, so the same binding works for both kinds
                // of row.
                Champ lChamp = (Champ)(ObjetBinded as Champ);
                if (lChamp != null)
                {
                    return TypeComposeChampVMHelper.ConvertTypeToVM(lChamp.Type, lChamp.ReferentielLocalisation);
                }
                return default;
            }
        }

        /// <summary>
        /// La qualification du champ.
        /// </summary>
        public MyKernel.BI.BI.MyEnum.EnumQualification Qualification
        {
            get
            {
                Champ lChamp = (Champ)(ObjetBinded as Champ);
                if (lChamp != null)
                {
                    return lChamp.Qualification;
                }
                return default;
            }
        }

        /// <summary>
        /// Le type du modèle.
        /// </summary>
        public MyKernel.BI.BI.MyEnum.EnumTypeModele TypeModele
        {
            get
            {
                // A field gives the default model type and the default load type.
                Modele lModele = (Modele)(ObjetBinded as Modele);
                if (lModele != null)
                {
                    return lModele.GetTypeModele();
                }
                return default;
            }
        }

        /// <summary>
        /// Le type de chargement ETL du modèle.
        /// </summary>
        public MyKernel.BI.BI.MyEnum.EnumChargementETL ChargementETL
        {
            get
            {
                Modele lModele = (Modele)(ObjetBinded as Modele);
                if (lModele != null)
                {
                    return lModele.ChargementETL;
                }
                return default;
            }
        }

        /// <summary>
        /// Opacité de l'icone.
        /// </summary>
        public double IsChargedOpacity
        {
            get
            {
                // The icon is always fully opaque.
                return 1;
            }
        }

        #region Composition

        /// <summary>
        /// Liste des description des éléments de la compisition.
        /// </summary>
        public ObservableCollection<ElementObsoleteVM> Liste { get { return _Liste; } internal set { _Liste = value; } }

        /// <summary>
        /// Caractéristique obsolete de l'élément.
        /// </summary>
        public DateTime? DateObsolescence
        {
            get
            {
                // The date is given only for obsolete elements. Otherwise it is null, even if a
                // date is stored.
                if (ObjetBinded.Obsolescence.IsObsolete)
                {
                    return ObjetBinded.Obsolescence.DateObsolescence;
                }

                // Cela signifie que l'élément n'est pa obsolete
                return default(DateTime?);
            }
        }

        /// <summary>
        /// Champs vrai si l'élément est obsolete.
        /// </summary>
        public bool IsObsolete
        {
            get
            {
                return ObjetBinded.Obsolescence.IsObsolete;
            }
        }

        /// <summary>
        /// Champs vrai si l'élément est invisible.
        /// </summary>
        public bool IsInvisible
        {
            get
            {
                Champ lChamp = ObjetBinded as Champ;
                if (lChamp != null)
                {
                    // Models are never reported as invisible. Only a field's visibility counts.
                    return !lChamp.IsVisible;
                }
                return false;
            }
        }

        /// <summary>
        /// Liste des descriptopn du parcours par profondeur.
        /// </summary>
        /// <returns>IEnumerator de String</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumeration goes over the direct children only, not the whole depth.
            return Liste.GetEnumerator();
        }

        /// <summary>
        /// Liste des descriptopn du parcours par profondeur.
        /// </summary>
        /// <returns>IEnumerator de <see cref="ElementObsoleteVM"/></returns>
        public IEnumerator<ElementObsoleteVM> GetEnumerator()
        {
            return Liste.GetEnumerator();
        }

        /// <summary>
        /// Enumère les enfants
        /// </summary>
        public IEnumerable<ElementObsoleteVM> Enumerer()
        {
            return Liste;
        }

        #region ILinear

        /// <inheritdoc />
        public int Count
        {
            get
            {
                return Liste.Count;
            }
        }

        /// <summary>   liste contenu dans cette instance.</summary>
        ObservableCollection<ElementObsoleteVM> _Liste;

        #endregion ILinear

        #endregion Composition

        #region Parent

        /// <summary>    le parent de cette instance.</summary>
        private readonly ElementObsoleteVM _Parent;

        #region IComposite

        /// <summary>   le parent</summary>
        IMyGroupe IMyComposite.Parent
        {
            get
            {
                return Parent;
            }
        }

        /// <summary>   Liste des éléments contenus dans cette instance.</summary>
        System.Collections.IList IMyGroupe.Liste
        {
            get
            {
                return Liste;
            }
        }

        /// <summary> Le parent de cet élément</summary>
        /// <returns>l'instance</returns>
        public ElementObsoleteVM Parent
        {
            get
            {
                return _Parent;
            }
        }

        #endregion IComposite

        #endregion Parent

        #region Command

        ICommand _SetIsInvisibleCommand;

        /// <summary>
        /// Commande qui rend l'élément invisible.
        /// </summary>
        public ICommand SetIsInvisibleCommand
        {
            get
            {
                if (_SetIsInvisibleCommand == null)
                {
                    _SetIsInvisibleCommand = new DelegateCommand(OnSetIsInvisibleCommand);
                }
                return _SetIsInvisibleCommand;
            }
        }

        private void OnSetIsInvisibleCommand()
        {
            // IsObsolete is notified even though hiding does not change it, so bindings that
            // depend on it re-read it.
            OnPropertyChanged(IsObsoletePropertyName);
            Champ lChamp = ObjetBinded as Champ;
            if (lChamp != null)
            {
                // Hiding a field marks its parent model as modified, because the change belongs to
                // the model. A field without a model parent is hidden without marking anything.
                lChamp.IsVisible = false;
                OnPropertyChanged(IsInvisiblePropertyName);

                if (Parent != null)
                {
                    Modele lModele = Parent.ObjetBinded as Modele;
                    if (lModele != null)
                    {
                        lModele.IsModified = true;
                    }
                }
            }
            else
            {
                // For a model, the command only marks the model as modified. Its fields are left
                // visible.
                Modele lModele = ObjetBinded as Modele;
                if (lModele != null)
                {
                    lModele.IsModified = true;
                }
            }

        }

        #endregion Command
    }
}
