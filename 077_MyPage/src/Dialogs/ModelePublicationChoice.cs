/*
 * Choice entry wrapping a Modele on top of NommableCategorieValeurBaseVM. The title, naming
 * function and ISelecteur go straight to the base constructor, while the SourceProjetBuilder and
 * DossierPublied given at construction are kept unchanged and handed back through two accessors.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using System;

namespace Dialogs
{
	internal sealed class ModelePublicationChoice : NommableCategorieValeurBaseVM<Modele>
	{
		private readonly SourceProjetBuilder projetBuilder;
		private readonly DossierPublied dossierPublied;

		internal ModelePublicationChoice(Modele p_modele, string p_titre, Func<Modele, string> afunc, ISelecteur p_EstValide, SourceProjetBuilder p_ProjetBuilder, DossierPublied p_DossierPublied)
			: base(p_modele, p_titre, afunc, p_EstValide)
		{
			projetBuilder = p_ProjetBuilder;
			dossierPublied = p_DossierPublied;
		}

		internal SourceProjetBuilder GetSourceProjectBuilder()
		{
			return projetBuilder;
		}

		internal DossierPublied GetPublishedFolder()
		{
			return dossierPublied;
		}
	}
}
