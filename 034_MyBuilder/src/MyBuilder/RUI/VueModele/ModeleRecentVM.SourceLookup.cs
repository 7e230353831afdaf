using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ModeleRecentVM
    {
        /// <summary>
        /// The recent model's source (by server and project name), and, when that project is open and lists it, its folder and
        /// model; the model counts as loaded only then.
        /// </summary>
        private (ISourceVM<SourceBase> source, bool isCharged, DossierPubliedVM dossier, ModelePubliedVM modele) GetItemsDossierModele()
        {
            ISourceVM<SourceBase> source = _builderVM.ManagerConfigurationVM.AllSources.FirstOrDefault(s => string.Equals(s.NomServeur, ObjetBinded.NomServeur, StringComparison.OrdinalIgnoreCase) && s.Nom == ObjetBinded.NomConfiguration);
            DossierPubliedVM dossier = (source as SourceProjetBuilderVM)?.Dossiers.FirstOrDefault(d => d.Nom == ObjetBinded.NomDossier);
            ModelePubliedVM modele = dossier?.ModelesAutorised.FirstOrDefault(m => m.Nom == ObjetBinded.NomModele);
            return (source, modele != null, dossier, modele);
        }
    }
}
