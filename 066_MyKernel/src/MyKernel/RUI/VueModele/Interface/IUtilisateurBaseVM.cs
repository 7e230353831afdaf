/*
 * Partial contract for a named, searchable user item exposing an UtilisateurBase and a group flag;
 * other partial declarations may add members.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.RUI.VueModele.Interface;

public partial interface IUtilisateurBaseVM : INom, IRecherchable
{
    UtilisateurBase UtilisateurDeBase { get; }

    bool IsGroupeBase { get; }
}
