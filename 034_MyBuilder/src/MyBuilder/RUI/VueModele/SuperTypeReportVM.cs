/*
 * Holds a group of report types and its TypeReportVM children, and derives from them the pictogram
 * shown for the group and whether a child is selected. A command selects the lone child directly,
 * or opens the child list when there are several children or none. Property names for change
 * notices are built once by the static constructor. ImageSuperType and IsEnfantSelected are read
 * from the children, so code that changes a child's selection calls NotifyImageChanged to refresh
 * them.
 */
using MyBuilder.RUI.VueModele.MyEnum;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.RUI.VueModele.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class SuperTypeReportVM : NommableValeurTraduisibleVM<EnumSuperTypeReportVM>
    {
        private readonly ObservableCollection<TypeReportVM> _liste;
        private static readonly string ImageSuperTypePropertyName;
        private static readonly string IsEnfantSelectedPropertyName;
        private bool _isListeOuverte;
        private static readonly string IsListeOuverteName;
        private ICommand _solliciterSuperCommand;



        /// <summary>
        /// Names are taken once per type from member expressions rather than literals, so
        /// notifications keep matching the property names if they are renamed.
        /// </summary>
        static SuperTypeReportVM()
        {
            ImageSuperTypePropertyName = MyCore.FW.Helper.ReflexionHelper<SuperTypeReportVM>.GetNomMembreAvecAjout((s) => s.ImageSuperType);
            IsEnfantSelectedPropertyName = MyCore.FW.Helper.ReflexionHelper<SuperTypeReportVM>.GetNomMembreAvecAjout((s) => s.IsEnfantSelected);
            IsListeOuverteName = MyCore.FW.Helper.ReflexionHelper<SuperTypeReportVM>.GetNomMembreAvecAjout((s) => s.IsListeOuverte);
        }

        #region Interfaces

        /// <summary>
        /// Liste des enfants
        /// </summary>
        public ObservableCollection<TypeReportVM> Liste
        {
            get { return _liste; }
        }

        /// <summary>
        /// L'image du pictogramme.
        /// </summary>
        public string ImageSuperType
        {
            get
            {
                //Si l'enfant est selectionné alors on prend l'image correspondant à son type
                TypeReportVM type = Liste.FirstOrDefault(e => e.IsSelected);
                if (type != null)
                {
                    return TypeReportVMHelper.GetPictogramme(type.Valeur);
                }
                //Si la liste est ouverte alors pas de selection mais il faut prendre une image quand meme
                else if (IsListeOuverte && Liste.Any())
                {
                   // An open list without children falls back to the category icon.
                   return TypeReportVMHelper.GetPictogramme(Liste.First().Valeur);
                }
                else
                {
                    return TypeReportVMHelper.GetSuperPictogramme(Valeur);
                }
            }
        }


        internal void NotifyImageChanged()
        {
            // Both values are computed from the children's IsSelected on each read, so they are
            // raised together.
            OnPropertyChanged(ImageSuperTypePropertyName);
            OnPropertyChanged(IsEnfantSelectedPropertyName);
        }

       


        /// <summary>
        /// Indique si un enfant est sélectionné
        /// </summary>
        public bool IsEnfantSelected
        {
            // Evaluated on every read and not cached, so a binding sees a change only when
            // NotifyImageChanged raises it.
            get { return Liste.Any(e => e.IsSelected); }
        }

        /// <summary>
        /// Indique si la liste des enfants est ouverte
        /// </summary>
        public bool IsListeOuverte
        {
            get { return _isListeOuverte; }
            set
            {
                _isListeOuverte = value;
                OnPropertyChanged(IsListeOuverteName);
                // ImageSuperType depends on IsListeOuverte, so it is raised too; both fire even
                // when the assigned value is unchanged.
                OnPropertyChanged(ImageSuperTypePropertyName);
            }
        }

         #endregion    
        #region Commandes


        public ICommand SolliciterSuperCommand
        {
            get { return _solliciterSuperCommand ?? ( _solliciterSuperCommand = new DelegateCommand(SolliciterSuperCommandExecute)); }
        }

        private void SolliciterSuperCommandExecute()
        {
            // A single child is selected at once; with zero or several the list is opened, and
            // with zero children ImageSuperType still falls back to the group pictogram.
            if (Liste.Count == 1)
            {
                Liste.First().IsSelected = true;
            }
            else
            {
                IsListeOuverte = true;
            }
        }


        #endregion
    }
}
