/*
 * A diffusion recipient: a named, searchable user view model that also exposes its
 * UtilisateurBaseHeritage.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.Securite.Classe;

namespace MyMessenger.RUI.VueModele.Interface;

public interface IDestinataireDiffusion : INom, IUtilisateurBaseVM, IRecherchable
{
    UtilisateurBaseHeritage UtilisateurBaseHeritage { get; }
}
