/*
 * Binds the generic project persistence base to ConfigurationMySystemLocal and adds nothing of its
 * own; the internal constructor passes its four arguments unchanged to the base.
 */
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.MyEnum;
using System.Collections.Concurrent;

namespace MyKernel.BI.BI.Classe;

public sealed class PersistanceProjetServeur : PersistanceProjetBase<ConfigurationMySystemLocal>
{
    internal PersistanceProjetServeur(EnumProduit enumMyTIC, ConfigurationMySystemLocal configurationAvServeur, string cheminProjet, InfoCompte infoCompte)
        : base(enumMyTIC, configurationAvServeur, cheminProjet, infoCompte)
    { }
}
