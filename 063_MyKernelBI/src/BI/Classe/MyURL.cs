/*
 * Describes one REST call: an address, an ordered list of ParametreWebService parameters and an
 * HTTP method, which is GET unless set. Charger reads the keys "URL", "RES-Param" and
 * "MethodeHttp" that Enregistrer writes. It then calls ProcessDonneeObsolete, which runs each
 * loaded parameter's formula text through Interpreteur so that FormuleTelbeZa is rebuilt after
 * loading. Equals and Copy work on the same three members.
 */
#nullable enable

using KellermanSoftware.CompareNetObjects;
using MyCore.FW.Attribut;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "MyURL", HasPostCharger = true)]
public sealed class MyURL : ICopyable, IEnregistrable
{
    private string _uri;

    private List<ParametreWebService> _parameters;

    private EnumMethodeHttp _methodeHttp;

#nullable disable
    /// <summary>
    /// InitInstance sets all three members, and nullable checks are turned off around this
    /// constructor.
    /// </summary>
    public MyURL()
    {
        InitInstance();
    }
#nullable enable

    [ProprieteAutomatized("URL", "", Desc: "Uri de l'appel REST")]
    public string URL
    {
        get => _uri;
        set => _uri = value;
    }

    [ProprieteAutomatized("Parameters", "$g => new ParametreWebService()$", EnumCasDeCopie.ListeDObjet, Desc: "Liste des paramètres REST")]
    public List<ParametreWebService> Parametres
    {
        get => _parameters;

        set => _parameters = value;
    }

    [ProprieteAutomatized("HttpMethod", "$EnumMethodeHttp.GET$", EnumCasDeCopie.TypeDeBase, Desc: "Méthode http")]
    public EnumMethodeHttp MethodeHttp
    {
        get => _methodeHttp;

        set => _methodeHttp = value;
    }

    /// <summary>
    /// Called once per parameter from ProcessDonneeObsolete; the only thing it writes is
    /// FormuleTelbeZa.
    /// </summary>
    private void ParametersChanged(ParametreWebService param)
    {
        if (string.IsNullOrEmpty(param.Valeur.TexteOrigine))
        {
            return;
        }

        // Each parameter's formula text is interpreted again after loading. Empty texts and texts
        // that fail to interpret leave FormuleTelbeZa unchanged, and no error is returned.
        var isResultatSucces = Interpreteur.Interpreter(param.Valeur, false,
            new ContainerGenerateurIdentifiantChamp([]), null, null, null, null);

        if (!isResultatSucces.IsOperationReussie)
        {
            return;
        }

        param.FormuleTelbeZa = isResultatSucces.Retour!;
    }

    /// <summary>
    /// Parameters are compared pairwise by position with their own Equals, so the same parameters
    /// in another order are not equal. A null other gives false.
    /// </summary>
    public bool Equals(MyURL? other)
    {
        if (other == null)
        {
            return false;
        }

        if (URL != other.URL
            || MethodeHttp != other.MethodeHttp)
        {
            return false;
        }

        if (Parametres.Count != other.Parametres.Count)
        {
            return false;
        }

        for (var i = 0; i < Parametres.Count; i++)
        {
            if (!Parametres[i].Equals(other.Parametres[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The group and arguments are not read here; all the work is re-interpreting the parameters
    /// that Charger has already loaded.
    /// </summary>
    private RetourAvecListErreur ProcessDonneeObsolete(GroupePersistantDico groupeRecupere, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        foreach (var param in Parametres)
        {
            ParametersChanged(param);
        }

        return new RetourAvecListErreur();
    }

    public ICopyable CreerInstance()
    {
        return new MyURL();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // InitInstance replaces Parametres with a new empty list before GetListAndRemove fills it,
        // so reloading does not append to old parameters.
        InitInstance();

        var res = new RetourAvecListErreur();

        URL = groupe.GetProprieteAndRemove("URL", null, string.Empty);
        res.AddRange(groupe.GetListAndRemove(Parametres, isChargerDepuisGray, args, "RES-Param", valeurParDefaut: d => new ParametreWebService()));
        MethodeHttp = groupe.GetProprieteAndRemove("MethodeHttp", null, EnumMethodeHttp.GET);

        var res2 = ProcessDonneeObsolete(groupe, args, isChargerDepuisGray);

        if (!res2.IsOperationReussie)
        {
            res.AddRange(res2);
        }

        return res;
    }

    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterValeur(URL, "URL", string.Empty);
        groupe.AjouterFromList(args, Parametres, "RES-Param");
        groupe.AjouterValeur(MethodeHttp, "MethodeHttp", EnumMethodeHttp.GET);
    }

    /// <summary>
    /// Any other type throws InterneException; the parameters are copied into the existing list
    /// through Cloneur.CopyList.
    /// </summary>
    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        if (elementACopier is not MyURL toC)
        {
            throw new InterneException(Res.KO_CopyDifferentType + elementACopier.GetType() + Res.Et + GetType());
        }

        URL = toC.URL;

        Cloneur.CopyList(Parametres, toC.Parametres, copyArgs);

        MethodeHttp = toC.MethodeHttp;
    }

    private void InitInstance()
    {
        URL = string.Empty;
        Parametres = [];
        MethodeHttp = EnumMethodeHttp.GET;
    }

    /// <summary>
    /// Persistence key, matching the Cle given in ClasseAutomatized.
    /// </summary>
    public string Cle => nameof(MyURL)!;
}
