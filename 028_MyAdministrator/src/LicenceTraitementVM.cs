/*
 * Handles manual licence activation from a processing key typed by the user. Two rules guard the
 * key: one checks that it is not empty, the other checks it through the serialisation service.
 * Setting the key re-checks both rules before raising the change notification. Appliquer sends a
 * non-empty key, together with the users and categories, to the serialisation service. On failure
 * it shows the error and keeps the previous result, and on success it stores the result in
 * RetourTraitement.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.Service;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;

/// <summary>
/// Activation manuelle d'une licence par une clé de traitement
/// </summary>
internal sealed partial class LicenceTraitementVM : ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// Flags an empty key.
    /// </summary>
    private readonly RegleStringVide regleCleVide;
    private readonly ServiceSerialisationClient serviceSerialisation;
    private readonly IReadOnlyList<UtilisateurSysteme> utilisateurs;
    private readonly string parametreTexte;
    private readonly List<CategorieSysteme> categories;
    /// <summary>
    /// Null until Appliquer succeeds, and replaced only by a successful processing.
    /// </summary>
    private RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)> retourTraitement;
    private string cleTraitement;
    private static readonly string cleTraitementNom = ReflexionHelper<LicenceTraitementVM>.GetNomMembreAvecAjout(vm => vm.CleTraitement);
    private RegleCleTraitement regleCleTraitementValide;
    private static readonly string regleCleTraitementValideNom = ReflexionHelper<LicenceTraitementVM>.GetNomMembreAvecAjout(vm => vm.RegleCleTraitementValide);
    private ICommand obtenirCleTraitementCommand;

    public LicenceTraitementVM(ServiceSerialisationClient serviceSerialisation, IReadOnlyList<UtilisateurSysteme> utilisateurs, string parametreTexte, List<CategorieSysteme> categories)
    {
        this.serviceSerialisation = serviceSerialisation;
        this.utilisateurs = utilisateurs;
        this.parametreTexte = parametreTexte;
        this.categories = categories;
        regleCleVide = new RegleStringVide(new Func<string>(GetValeurRegleVide), new Func<bool>(Condition), string.Empty);
        // Checked once right away so that the empty starting key is flagged before any input.
        regleCleVide.Verifier();
        Regles.Add(regleCleVide);
        // The key is read through a delegate, so each check sees the current value of
        // CleTraitement.
        RegleCleTraitementValide = new RegleCleTraitement(this.serviceSerialisation, new Func<string>(GetCleTraitement));
        Regles.Add(RegleCleTraitementValide);
    }

    public string Message1 => string.Format(Traduction.rs_MessageLicencingManuel0, Editeur.GetNomSolutionEtGammeCourte());

    public string Message2 => Traduction.rs_PourActiverLicenceSaisissezCleTraitement;

    public RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)> RetourTraitement
    {
        get => retourTraitement;
        private set => retourTraitement = value;
    }

    /// <summary>
    /// Clé de traitement saisie
    /// </summary>
    public string CleTraitement
    {
        get => cleTraitement;
        set
        {
            cleTraitement = value;
            // Both rules are re-checked before the notification, so bindings read their updated
            // state.
            regleCleVide.Verifier();
            RegleCleTraitementValide.Verifier();
            OnPropertyChanged(cleTraitementNom);
        }
    }

    public RegleCleTraitement RegleCleTraitementValide
    {
        get => regleCleTraitementValide;
        set
        {
            regleCleTraitementValide = value;
            OnPropertyChanged(regleCleTraitementValideNom);
        }
    }

    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public ICommand ObtenirCleTraitementCommand => obtenirCleTraitementCommand ?? (obtenirCleTraitementCommand = new DelegateCommand(new Action(ObtenirCleTraitementExecute)));

    protected override void Appliquer()
    {
        // With a null or empty key, Appliquer does nothing and RetourTraitement keeps its value.
        if (!string.IsNullOrEmpty(CleTraitement))
        {
            var retour = serviceSerialisation.SortieProcessLicence(CleTraitement, utilisateurs, categories);
            if (!retour.IsOperationReussie)
            {
                // On failure the error is shown and the method returns, so no result is stored.
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }
            // The returned value is cast to the tuple result type before being stored.
            RetourTraitement = (RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)>)retour.Retour;
        }
    }
}
