using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Email information.
/// </summary>
[ClasseAutomatized(Cle = "EmailInformation")]
public sealed class EmailInformation : IEmail, ICopyable, IEnregistrable
{
    /// <summary>
    /// Gets or sets a value indicating whether IsEmailSend.
    /// </summary>
    /// <value><c>true</c> if email is to be sent; otherwise, <c>false</c>.</value>
    [ProprieteAutomatized(Cle = "EmailToSend", ValeurParDefaut = false)]
    public bool IsEmailAEnvoyer { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether IsDefaultEmail.
    /// </summary>
    /// <value><c>true</c> if default email is used; otherwise, <c>false</c>.</value>
    [ProprieteAutomatized(Cle = "UseDefaultEmail", ValeurParDefaut = true)]
    public bool IsUtiliserEmailParDefaut { get; set; }

    /// <summary>
    /// Whether the recipient may list several addresses (the default error e-mail's, EmailErreurParDefautDC, 066).
    /// </summary>
    public bool IsEmailDestinataireMultipleAutorise { get; set; } = true;

    /// <summary>
    /// Gets or sets the email recipient.
    /// </summary>
    /// <value>The email recipient.</value>
    [ProprieteAutomatized(Cle = "Recipient", ValeurParDefaut = "")]
    public string Destinataire { get; set; }

    /// <summary>
    /// Gets or sets the email subject.
    /// </summary>
    /// <value>The email subject.</value>
    [ProprieteAutomatized(Cle = "Subject", ValeurParDefaut = "")]
    public string Objet { get; set; }

    /// <summary>
    /// Gets or sets the email body.
    /// </summary>
    /// <value>The email body.</value>
    [ProprieteAutomatized(Cle = "Body", ValeurParDefaut = "")]
    public string Corps { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="EmailInformation"/> class.
    /// </summary>
    public EmailInformation()
    {
        Init();
    }

    /// <inheritdoc cref="ICopyable.CreerInstance"/>
    public ICopyable CreerInstance() => new EmailInformation();

    /// <inheritdoc cref="IEnregistrable.Charger"/>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Charger starts from the same defaults as the constructor, so a key missing from the
        // group leaves its default rather than a value from an earlier load.
        Init();
        RetourAvecListErreur retour = new();

        // Each key and default here must match the ProprieteAutomatized attribute and Enregistrer,
        // or a round trip through save and load changes the value.
        IsEmailAEnvoyer = groupe.GetProprieteAndRemove("EmailToSend", defaut: false);
        IsUtiliserEmailParDefaut = groupe.GetProprieteAndRemove("UseDefaultEmail", defaut: true);
        Destinataire = groupe.GetProprieteAndRemove("Recipient", defaut: string.Empty);
        Objet = groupe.GetProprieteAndRemove("Subject", defaut: string.Empty);
        Corps = groupe.GetProprieteAndRemove("Body", defaut: string.Empty);

        return retour;
    }

    /// <inheritdoc cref="IEnregistrable.Cle"/>
    public string Cle => "EmailInformation";

    /// <inheritdoc cref="IEnregistrable.Enregistrer"/>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        // Passing the default alongside the value keeps both directions in step with Charger; the
        // keys must stay identical on both sides.
        groupe.AjouterValeur(IsEmailAEnvoyer, "EmailToSend", defaut: false);
        groupe.AjouterValeur(IsUtiliserEmailParDefaut, "UseDefaultEmail", defaut: true);
        groupe.AjouterValeur(Destinataire, "Recipient", defaut: string.Empty);
        groupe.AjouterValeur(Objet, "Subject", defaut: string.Empty);
        groupe.AjouterValeur(Corps, "Body", defaut: string.Empty);
    }

    /// <inheritdoc cref="ICopyable.Copy(ICopyable, CopyArgs)"/>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // A source of any other type is rejected with an InterneException rather than copied field
        // by field.
        EmailInformation source = elementACopier as EmailInformation ?? throw new InterneException("Impossible de copier le type " + elementACopier.GetType() + " car il n'est pas compatible avec le type " + GetType());

        IsEmailAEnvoyer = source.IsEmailAEnvoyer;
        IsUtiliserEmailParDefaut = source.IsUtiliserEmailParDefaut;
        Destinataire = source.Destinataire;
        Objet = source.Objet;
        Corps = source.Corps;
    }

    /// <summary>
    /// These values mirror the ValeurParDefaut of each attribute: sending off, default e-mail on,
    /// empty strings rather than null.
    /// </summary>
    private void Init()
    {
        IsEmailAEnvoyer = false;
        IsUtiliserEmailParDefaut = true;
        Destinataire = string.Empty;
        Objet = string.Empty;
        Corps = string.Empty;
    }
}
