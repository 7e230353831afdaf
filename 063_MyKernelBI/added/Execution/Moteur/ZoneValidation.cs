using GalroVik.FW.BinarySerialisable;
using GalroVik.FW.BinarySerialisable.Interface;
using MyTableur.FW.FW.Interface;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Zone de validation (liste de choix) posée sur une cellule : titres et messages de saisie et d'erreur.
/// </summary>
public readonly struct ZoneValidation : IReadOnlyZoneValidation, IBinarySerialisable
{
    public ZoneValidation(string titreMessageSaisie, string messageSaisie, string titreMessageErreur, string messageErreur)
    {
        TitreMessageSaisie = titreMessageSaisie;
        MessageSaisie = messageSaisie;
        TitreMessageErreur = titreMessageErreur;
        MessageErreur = messageErreur;
    }

    public string TitreMessageSaisie { get; }

    public string MessageSaisie { get; }

    public string TitreMessageErreur { get; }

    public string MessageErreur { get; }

    public void ToBinaire(MyBinaryWriter writer)
    {
        writer.WriteObject(TitreMessageSaisie);
        writer.WriteObject(MessageSaisie);
        writer.WriteObject(TitreMessageErreur);
        writer.WriteObject(MessageErreur);
    }

    /// <summary>
    /// Relit une zone écrite par <see cref="ToBinaire"/>.
    /// </summary>
    public static explicit operator ZoneValidation(MyBinaryReader reader)
        => new ZoneValidation((string)reader.ReadObject(), (string)reader.ReadObject(), (string)reader.ReadObject(), (string)reader.ReadObject());
}
