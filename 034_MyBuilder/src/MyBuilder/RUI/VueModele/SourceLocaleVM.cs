/*
 * Wraps a local source for the builder's configuration screen and reports the current machine as
 * its server. Its edit, delete and export commands each forward to the
 * ManagerConfigurationBuilderVM, which they reach by casting the base class's
 * ManagerConfigurationVM.
 */
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele;

public sealed class SourceLocaleVM : SourceBaseVM<SourceLocale>
{
    /// <summary>
    /// Kept with its concrete type so the ObjetBinded override returns it without a cast.
    /// </summary>
    private readonly SourceLocale objetBinded;

    private ICommand editerCommand;

    private ICommand supprimerCommand;

    private ICommand exporterCommand;

    internal SourceLocaleVM(SourceLocale c, ManagerConfigurationBuilderVM e, SelecteurUnique<ISelectableProjetSourceVM> n)
        : base(c, e, n)
    {
        objetBinded = c;
    }

    public override string NomServeur => Environment.MachineName;

    public override SourceLocale ObjetBinded => objetBinded;

    public ICommand EditerCommand
    {
        get
        {
            // Created on first access and cached, with no can-execute delegate passed.
            return editerCommand ?? (editerCommand = new GalroVik.RUI.VueModele.DelegateCommand(Editer));
        }
    }

    private void Editer()
    {
        ((ManagerConfigurationBuilderVM)(object)ManagerConfigurationVM).IsSourceSelectable((SourceBase)ObjetBinded, false);
    }

    public ICommand SupprimerCommand
    {
        get
        {
            return supprimerCommand ?? (supprimerCommand = new GalroVik.RUI.VueModele.DelegateCommand(Supprimer));
        }
    }

    /// <summary>
    /// Hands the manager this view model rather than the bound model, whereas export passes the
    /// model.
    /// </summary>
    private void Supprimer()
    {
        ((ManagerConfigurationBuilderVM)(object)ManagerConfigurationVM).SupprimerSource(this);
    }

    public ICommand ExporterCommand
    {
        get
        {
            return exporterCommand ?? (exporterCommand = new GalroVik.RUI.VueModele.DelegateCommand(Exporter));
        }
    }

    private void Exporter()
    {
        ((ManagerConfigurationBuilderVM)(object)ManagerConfigurationVM).ExporterSourceLocale(ObjetBinded);
    }
}
