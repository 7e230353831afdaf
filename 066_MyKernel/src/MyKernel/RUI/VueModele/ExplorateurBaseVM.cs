/*
 * Base view model for a file and folder picker bound to a MyPath, the path being browsed.
 * ListDirectory clears ListeFichier, adds a ".." parent entry and lets the subclass add the rest
 * through GenererListeFichierAsync. The collection's default view sorts and filters what is shown
 * without changing the collection itself. OuvrirSelection moves through folders by appending or
 * removing a path segment and relisting. The select and cancel commands close the window with true
 * or false; selecting appends the chosen item to the bound path, so PathFichier holds the result.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public abstract class ExplorateurBaseVM : VueModeleBase<MyPath>, IVueModeleBaseDC
    {
        /// <summary>
        /// Name of the synthetic parent-folder entry. It is matched by name to go up a level, is
        /// never appended to the path, and always sorts first.
        /// </summary>
        protected const string _POINT_POINT = "..";

        private readonly EnumTypeFiltre _EnumTypeFiltre;

        public enum EnumTypeFiltre
        {
            Tout,
            Excel,
            Texte,
            DossiersUniquement,
        }

        private readonly bool _IsSeulementSelectionFichier;
        protected string _Titre;
        protected abstract void GenererListeFichierAsync(MyPath path);

        protected ExplorateurBaseVM(MyPath path, EnumTypeFiltre filtre, bool isSeulementSelectionFichier = false) : base(path)
        {
            _EnumTypeFiltre = filtre;
            _IsSeulementSelectionFichier = isSeulementSelectionFichier;

            ListeFichier = new ObservableCollection<FichierExplorateurVM>();

            // Sorting and filtering are set on the collection's default view, which bound controls
            // display. The cast relies on that view being a ListCollectionView, the type that
            // offers CustomSort.
            ListCollectionView vCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(ListeFichier);
            vCollectionView.CustomSort = new FileSortComparer();
            vCollectionView.Filter = UniquementDossier;

            _Selecteur = new SelecteurUnique<FichierExplorateurVM>();
        }

        public abstract string LibelleCheminAcces { get; }

        public string Titre => _Titre;

        private readonly SelecteurUnique<FichierExplorateurVM> _Selecteur;
        private ObservableCollection<FichierExplorateurVM> _ListeFichier;
        private ICommand _Selectionner;
        private ICommand _Annuler;

        public SelecteurUnique<FichierExplorateurVM> Selecteur => _Selecteur;

        private static readonly string _PathFichierName = ReflexionHelper<ExplorateurBaseVM>.GetNomMembreAvecAjout(pVm => pVm.PathFichier);

        public string PathFichier => ObjetBinded.GetPath();

        private void RaisePathFichier()
        {
            OnPropertyChanged(_PathFichierName);
        }

        private static readonly string _ListeFichierName = ReflexionHelper<ExplorateurBaseVM>.GetNomMembreAvecAjout(pVm => pVm.ListeFichier);

        public ObservableCollection<FichierExplorateurVM> ListeFichier
        {
            get => _ListeFichier;

            private set
            {
                _ListeFichier = value;
                OnPropertyChanged(_ListeFichierName);
            }
        }

        public ICommand SelectionnerCommand => _Selectionner ?? (_Selectionner = new DelegateCommand(Selectionner, IsSelectionnerPossible));

        /// <summary>
        /// With nothing selected, SelectedItem?.IsFile is null. In file-only mode, null == true is
        /// false, so the command is disabled. Otherwise, null != false is true, so the current
        /// folder can be chosen. The ".." entry counts as a folder and disables the command.
        /// </summary>
        private bool IsSelectionnerPossible()
        {
            // si seule la selection de fichier est possible, on désactive le bouton si le repertoire est séléctionné
            if (_IsSeulementSelectionFichier)
            {
                return Selecteur.SelectedItem?.IsFile == true;
            }

            // sinon, on le désactive si un repertoire est séléctionné
            return Selecteur.SelectedItem?.IsFile != false;
        }

        /// <summary>
        /// If nothing is selected, or ".." is, the path is left unchanged and the current folder is
        /// the result. Otherwise the selected item is appended. In every case the window closes
        /// with true.
        /// </summary>
        private void Selectionner()
        {
            if (Selecteur.SelectedItem != null)
            {
                if (Selecteur.SelectedItem.Nom != _POINT_POINT)
                {
                    ObjetBinded.Ajouter(new FichierExplorateur(Selecteur.SelectedItem.IsFile, Selecteur.SelectedItem.Nom, Selecteur.SelectedItem.Id));
                    RaisePathFichier();
                }
            }

            WindowManager.CloseWindow(this, true);
        }

        public ICommand AnnulerCommand => _Annuler ?? (_Annuler = new DelegateCommand(Annuler));

        private void Annuler()
        {
            WindowManager.CloseWindow(this, false);
        }

        /// <summary>
        /// Assumes an item is selected. ".." removes the last path segment and relists, a file goes
        /// through Selectionner and closes the dialog, and a folder is appended and then listed.
        /// </summary>
        internal void OuvrirSelection()
        {
            var vFichier = Selecteur.SelectedItem;
            if (vFichier.Nom == _POINT_POINT)
            {
                ObjetBinded.Retirer();
                RaisePathFichier();
                ListDirectory(ObjetBinded);
            }
            else if (vFichier.IsFile)
            {
                Selectionner();
            }
            else
            {
                ObjetBinded.Ajouter(new FichierExplorateur(vFichier.IsFile, vFichier.Nom, vFichier.Id));
                RaisePathFichier();
                ListDirectory(ObjetBinded);
            }
        }

        private bool _IsEnCours;

        protected void ListDirectory(MyPath specificPath)
        {
            // Drops a nested call made while a listing is in progress. The flag is reset in
            // finally once GenererListeFichierAsync returns, which for an async override happens
            // at its first await, so it does not cover the rest of that scan.
            if (_IsEnCours)
            {
                return;
            }

            _IsEnCours = true;

            try
            {
                WindowHelper.SetCursorWait();

                // The old selection is dropped along with the old entries. The ".." entry is added
                // before the subclass runs, so it is present even when the listing fails.
                ListeFichier.Clear();
                Selecteur.Deselectionner();
                ListeFichier.Add(new FichierExplorateurVM(new FichierExplorateur(false, _POINT_POINT, string.Empty), Selecteur));

                GenererListeFichierAsync(specificPath);
            }
            finally
            {
                WindowHelper.SetCursorNull();
                _IsEnCours = false;
            }
        }

        /// <summary>
        /// Filter for the view. Folders, ".." included, always pass, while files pass by extension
        /// according to _EnumTypeFiltre. For example, "budget.xlsx" shows under Excel but not
        /// Texte, "liste.csv" shows under both, and no file shows under DossiersUniquement. The
        /// default throw sits inside the try, so an unknown filter value, like any exception from
        /// reading the extension, simply hides the file.
        /// </summary>
        private bool UniquementDossier(object pFichier)
        {
            var vFichier = (FichierExplorateurVM)pFichier;

            if (vFichier.IsFile)
            {
                try
                {
                    switch (_EnumTypeFiltre)
                    {
                        case EnumTypeFiltre.Tout:
                            return true;

                        case EnumTypeFiltre.Excel:
                            return PathHelper.GetExtension(vFichier.Nom).IsIn(".xlsx", ".xlsm", ".xls", ".csv");

                        case EnumTypeFiltre.Texte:
                            return PathHelper.GetExtension(vFichier.Nom).IsIn(".csv", ".txt");

                        case EnumTypeFiltre.DossiersUniquement:
                            return false;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        public void OnFermer()
        {
        }

        /// <summary>
        /// sort comme dans un explorer, avec ".." au dessus, trié dans l'ordre alpha et un double tri avec les "cachés par défaut" en dessous
        /// </summary>
        private sealed class FileSortComparer : IComparer
        {
            /// <summary>
            /// Order is ".." first, then names without "$" before names containing it, then
            /// case-insensitive ordinal order. For "..", "b", "A$", "a" this gives "..", "a", "b",
            /// "A$". Anything that is not a FichierExplorateurVM compares as equal.
            /// </summary>
            public int Compare(object first, object second)
            {
                if (!(first is FichierExplorateurVM firstVM))
                {
                    return 0;
                }

                if (!(second is FichierExplorateurVM secondVM))
                {
                    return 0;
                }

                var vNoFirst = firstVM.Nom;
                var vNoSecond = secondVM.Nom;

                if (vNoFirst.Equals(_POINT_POINT, StringComparison.OrdinalIgnoreCase))
                    return -1;
                if (vNoSecond.Equals(_POINT_POINT, StringComparison.OrdinalIgnoreCase))
                    return 1;

                if (vNoFirst.Contains("$") && !vNoSecond.Contains("$"))
                    return 1;
                if (vNoSecond.Contains("$") && !vNoFirst.Contains("$"))
                    return -1;

                return string.Compare(vNoFirst, vNoSecond, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
