using System.Collections.Concurrent;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyServer.Service.Classe;
using MyServer.Service.Classe.Scan;
using TelbeZa.RPC;

namespace MyServer.RPC;

/// <summary>
/// The detail of a field's impacts: the served project's model usages that name a dashboard's models and a
/// diffusion's sender, and the details as the project persistence's client (065) reads them back.
/// </summary>
internal static class ImpactsDetailServeur
{
    internal static string GetId(this ImpactEtDependanceDetailTableauDeBord detail) => detail.IdTableauDeBord;

    internal static string GetIdSource(this ImpactEtDependanceDetailDiffusion detail) => detail.IdDiffusion;

    internal static string GetId(this UtilisationDiffusion utilisation) => utilisation.IdDiffusion;

    internal static UtilisationModele GetUtilisationModele(this ProjetServeur projet, string idModele) => projet.ScanProjet.GetUtilisationModele(idModele);

    extension(ProjetServeur projet)
    {
        internal ConcurrentDictionary<Modele, UtilisationModele> UsagesModeles => projet.ScanProjet.UsagesModeles;
    }

    extension(UtilisationModele utilisation)
    {
        internal System.Collections.Generic.List<UtilisationDiffusion> Diffusion => utilisation.Diffusions;
    }

    internal static ImpactEtDependanceDetailTableauDeBordProto ToProto(this ImpactEtDependanceDetailTableauDeBord detail) => new()
    {
        TableauDeBordNom = detail.TableauDeBordNom ?? string.Empty,
        IdTableauDeBord = detail.IdTableauDeBord ?? string.Empty,
        IdentifiantModele = detail.IdentifiantModele ?? string.Empty,
        Utilisateur = ConverterKernelHelper.ToProto(detail.Utilisateur),
        Proprietaires = { detail.Proprietaires.Select(x => ConverterKernelHelper.ToProto(x)) },
        NombreDeRafraichissement = detail.NombreDeRafraichissement,
        DateDerniereUtilisation = Date(detail.DateDerniereUtilisation)
    };

    internal static ImpactEtDependanceDetailDiffusionProto ToProto(this ImpactEtDependanceDetailDiffusion detail) => new()
    {
        DiffusionNom = detail.DiffusionNom ?? string.Empty,
        IdDiffusion = detail.IdDiffusion ?? string.Empty,
        UtilisateurExpediteur = ConverterKernelHelper.ToProto(detail.UtilisateurExpediteur),
        UtilisateurDestinataire = ConverterKernelHelper.ToProto(detail.UtilisateurDestinataire),
        NombreExpedition = detail.NombreExpedition,
        DateDerniereUtilisation = Date(detail.DateDerniereUtilisation)
    };

    internal static ImpactEtDependanceDetailClasseurProto ToProto(this ImpactEtDependanceDetailClasseur detail) => new()
    {
        ClasseurCheminComplet = detail.ClasseurCheminComplet ?? string.Empty,
        ClasseurNom = detail.ClasseurNom ?? string.Empty,
        Utilisateur = ConverterKernelHelper.ToProto(detail.Utilisateur),
        NombreUtilisation = detail.NombreUtilisation,
        DateDerniereUtilisation = Date(detail.DateDerniereUtilisation)
    };

    private static Timestamp Date(System.DateTime date) => date == default ? null : Timestamp.FromDateTime(date.ToUniversalTime());
}
