/*
 * Builds the list of users a licence can be assigned to, with single or multiple selection. Users
 * who are already linked are shown disabled, and the list is sorted by name. Setting Recherche
 * re-runs the view's filter so that the list follows the search text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using MyAdministrator.BI.DTO;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.DTO;
using MyKernel.RUI.VueModele;

internal sealed partial class SelecteurLicencesVM : VueModeleBase
{
    private readonly ISelecteur<NommableValeurVM<UserLicenceDTO>> _Selecteur;
    private readonly ICollectionView _ViewUsersEligibles;
    private readonly MyObservableNommableValeurCollection<UserLicenceDTO> _UsersEligibles;
    private readonly bool _IsMultiple;
    private string _Recherche = string.Empty;
    private static readonly string s_NomRecherche = ReflexionHelper<SelecteurLicencesVM>.GetNomMembreAvecAjout(vue => vue.Recherche);

    internal SelecteurLicencesVM(List<UserLicenceDTO> userResults, bool isMultiple, List<int> idsLicencesDejaLiees)
    {
        _IsMultiple = isMultiple;
        // isMultiple chooses between a multiple selector and a single one.
        _Selecteur = isMultiple ? new SelecteurMultiple<NommableValeurVM<UserLicenceDTO>>(string.Empty) : new SelecteurUnique<NommableValeurVM<UserLicenceDTO>>(string.Empty);
        _UsersEligibles = new MyObservableNommableValeurCollection<UserLicenceDTO>(userResults, s => s.Nom, selecteur: Selecteur);
        // Désactiver les utilisateurs déjà liés à la licence
        if (idsLicencesDejaLiees is not null)
        {
            // This runs only for a non-null id list. Each user's IsEnabled is set from whether its
            // id is in the list; for example, id 7 in [3, 7] gives false.
            foreach (NommableValeurVM<UserLicenceDTO> user in UsersEligibles)
            {
                user.IsEnabled = !idsLicencesDejaLiees.Contains(user.Valeur.Id);
            }
        }
        _ViewUsersEligibles = CollectionViewSource.GetDefaultView(_UsersEligibles);
        _ViewUsersEligibles.SortDescriptions.Add(new SortDescription(NommableValeurBaseVM.NomName, ListSortDirection.Ascending));
        // EstUserEligible is combined with whatever filter the default view already has, and
        // Refresh in Recherche re-evaluates it.
        _ViewUsersEligibles.Filter = _ViewUsersEligibles.Filter + EstUserEligible;
    }

    public MyObservableNommableValeurCollection<UserLicenceDTO> UsersEligibles => _UsersEligibles;
    public string Recherche
    {
        get => _Recherche;
        set
        {
            _Recherche = value;
            OnPropertyChanged(s_NomRecherche);
            // Refresh is needed because the view does not re-run its filter by itself when the
            // search text changes.
            _ViewUsersEligibles.Refresh();
        }
    }
}
