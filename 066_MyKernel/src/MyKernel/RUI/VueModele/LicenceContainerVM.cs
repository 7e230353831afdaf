/*
 * Produces a licence status text for the selected client project source and exposes it as a
 * notifying property for binding. AfficherLicence is the entry point: it recomputes the text
 * through AccesLicence and mirrors it into an optional scrolling banner, adding it when a source
 * is given and removing it otherwise. The text lists activation countdowns for licences waiting to
 * start offline, or else gives a not-for-resale notice, or is null.
 */
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.RUI.Commun;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Linq.Expressions;

namespace MyKernel.RUI.VueModele;
public sealed class LicenceContainerVM : VueModeleBase
{

    // ReSharper disable ConvertToConstant.Local
    // ReSharper disable UnassignedField.Local
    // ReSharper disable InconsistentNaming

    private static readonly string InfoLicenceName;

    public LicenceContainerVM()
    {

    }

#pragma warning disable CA1810

    // ReSharper disable once RedundantNameQualifier
    static LicenceContainerVM()
#pragma warning restore CA1810
    {

        {
            {
                InfoLicenceName = ReflexionHelper<LicenceContainerVM>.GetNomMembreAvecAjout(x => x.InfoLicence); ;
            }
        }
    }





    // ReSharper restore InconsistentNaming
    // ReSharper restore SuggestVarOrType_Elsewhere
    // ReSharper restore ConvertToConstant.Local
    // ReSharper restore UnassignedField.Local
    // ReSharper restore ArrangeObjectCreationWhenTypeNotEvident
    // ReSharper restore FieldCanBeMadeReadOnly.Local
    // ReSharper restore RedundantNameQualifier
    // ReSharper restore RedundantExplicitArrayCreation
    // ReSharper restore UseObjectOrCollectionInitializer
    // ReSharper restore RedundantExplicitArrayCreation

    private string _InfoLicence;
    public string InfoLicence
    {
        get => _InfoLicence;
        // The setter is private, so the text only changes through AfficherLicence; every
        // assignment raises the notification, even when the value is the same.
        private set
        {
            _InfoLicence = value;
            OnPropertyChanged(InfoLicenceName);
        }
    }

    private void AfficherLicenceInterne(SourceProjetClient sourceProjet)
    {
        InfoLicence = AccesLicence(sourceProjet);
    }

    public void AfficherLicence(SourceProjetClientVM sourceProjet, IBandeauOscillant<string> bandeau)
    {
        if (sourceProjet != null)
        {
            AfficherLicenceInterne(sourceProjet.ObjetBinded);

            // Runs after the refresh so the banner receives the newly computed text, which may be
            // null.
            bandeau?.AjouterElement(InfoLicence, null);
        }
        else
        {
            // Removal comes before clearing: the banner is asked to drop the text it was given
            // earlier, which InfoLicence still holds at this point.
            bandeau?.RetirerElement(InfoLicence);
            AfficherLicenceInterne(null);
        }
    }

    private static string AccesLicence(SourceProjetClient sourceProjet)
    {
        // No project source or no logged licence gives null, which clears the display.
        if (sourceProjet?.LicenceLogged == null)
        {
            return null;
        }

        // ReSharper disable once ComplexConditionExpression
        // ReSharper disable once PossibleUnintendedReferenceComparison
        // ReSharper disable once SimplifyLinqExpressionUseAll
        // ReSharper disable once PatternAlwaysMatches
        var licences = sourceProjet.LicenceLogged.GetLicencesActive().ToList();
        // Offline-pending licences take precedence over the NFR notice: when at least one exists,
        // the NFR check below is never reached.
        if (licences.Any(x => x.DateDebutOffline is not null))
        {
            var infoLicence = String.Empty;
            foreach (var auth in licences)
            {
                if (auth.DateDebutOffline == null)
                {
                    continue;
                }

                // The separator goes only between entries, so two pending licences give two lines
                // with no leading newline.
                if (!String.IsNullOrEmpty(infoLicence))
                {
                    infoLicence += Environment.NewLine;
                }

                infoLicence = infoLicence + Traduction.rs_LicenceEnAttenteActivation + @" : " + NbJoursAttenteLicence(auth.DateDebutOffline.Value) + @" " + Traduction.rs_JoursRestant;
            }


            return infoLicence;
        }

        return sourceProjet.IsNfr ? Traduction.rs_LicenceNFRNePeutEtreRevendue : null;
    }

    /// <summary>
    /// Difference from now in whole days, using Math.Round's default to-even midpoint rule: 2.5
    /// days left gives 2, 3.6 gives 4, and an activation date already past gives a negative count.
    /// </summary>
    private static double NbJoursAttenteLicence(DateTime licenceDateTimeActivationLicence) => Math.Round((licenceDateTimeActivationLicence - DateTime.Now).TotalDays);
}
