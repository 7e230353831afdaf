using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.Interface.Theme;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Static;
using VelmeRex.BI.Static;
using MyException.FW.Classe;
using Ent = VelmeRex.BI.Entities.Theme;
using MyCore.FW.Classe;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// Manager des palettes
    /// </summary>
    [ClasseAutomatized(Cle = "PalettesManager", HasPostCharger = true, HasPreCharger = true)]
    public sealed class PalettesManager : ICopyable, IEnregistrable
    {
        #region ETAT DE L'INSTANCE

        /// <summary>
        /// Actuellement je me sert juste des palettes internes au projet, mais mis en place l'héritage pour possiblement utiliser des palettes de niveaux plus haut
        /// </summary>
        private readonly PalettesManager _heritee;
        /// <summary>
        /// Palettes produit par l'utilisateur
        /// </summary>
        [ProprieteAutomatized(Cle = "Palettes", ValeurParDefaut = "$gp => InstancierIPalette(gp.Cle)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsInitialiser = false, IsChargerSiPropExiste = true)]
        private readonly List<IPalette> _palettes = [];

        #endregion

        #region CONSTRUCTEURS

        /// <summary>
        /// Only the parameterless constructor seeds a default palette; this one starts with an
        /// empty list, so a caller passing a parent must add palettes itself.
        /// </summary>
        internal PalettesManager(PalettesManager? heritee) : base()
        {
            _heritee = heritee;
            Init();
        }

        public PalettesManager() : this(null)
        {
            // Runs after Init, so the default palette added here is the first entry of the list.
            _palettes.Add(PaletteTelbeZa.Creer());
        }

        #endregion

        #region PROPRIETES

        #region PalettePar Defaut

        /// <summary>
        /// Returns the first palette that reports itself as default, or null when none does, for
        /// example after loading cleared the list and no default came back.
        /// </summary>
        public IPalette? PaletteParDefaut
        {
            get
            {
                return this._palettes.FirstOrDefault(x => x.IsPaletteTelbeZa);
            }
        }

        #endregion

        #endregion

        #region METHODES

        #region Get/AjouterHéritage/Remove etc

        /// <summary>
        /// Parent palettes come first, flagged false, then this manager's own palettes, flagged
        /// true. With no parent, only the local palettes are returned, all flagged true.
        /// </summary>
        public IEnumerable<(IPalette gradient, bool isProjet)> GetPalettes()
        {
            return _heritee?.GetPalettes().Select(p => (p.gradient, false))
                .Concat(this._palettes.Select(p => (p, true))) ?? this._palettes.Select(x => (x, true));
        }

        public void AddPalette(IPalette palette)
        {
            this._palettes.Add(palette);
        }

        public void RemovePalette(IPalette palette)
        {
            this._palettes.Remove(palette);
        }

        /// <summary>
        /// Compares each palette with the string through Equals, so the result depends on how the
        /// palette type defines equality against a name.
        /// </summary>
        public bool ContainsPaletteByNom(string nom)
        {
            return this._palettes.Any(p => p.Equals(nom));
        }

        #endregion

        #region Méthodes références dynamiques

        /// <summary>
        /// Maps a persisted key to a new empty palette to fill while loading. Any unknown key
        /// throws, which aborts the whole load.
        /// </summary>
        private IPalette InstancierIPalette(string cle)
        {
            return cle switch
            {
                Ent.PaletteTelbeZa.CLE => new PaletteTelbeZa(EnumVariationPalette.Defaut),
                Palette.CLE => new Palette(),
                _ => throw new InterneException(IdentificationInterne.IdentificationsCenter + 47)
            };
        }

        /// <summary>
        /// The list is cleared only when the group holds saved palettes, so a group without
        /// palettes keeps the default added by the constructor.
        /// </summary>
        private RetourAvecErreur ChargerAvant(GroupePersistantDico groupe)
        {

            if (groupe.Contains(Ent.PaletteBuild.CLE))
            {
                this._palettes.Clear();
            }


            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// At the top level, with no parent, the list always gets a heritable palette: the default
        /// one is put at index 0 when none of the loaded palettes is heritable.
        /// </summary>
        private RetourAvecListErreur ChargerApres()
        {
            RetourAvecListErreur ret = new();
#if AUTRE_VERSION_PALETTE
            if (this._heritee is null)
                if (!this._palettes.Any(p => p.IsHeritable()))
                    this._palettes.Insert(0, PaletteTelbeZa.CreerPaletteParDefaut());
#endif
            return ret;
        }

        #endregion

        #region Clonage/persistance/equals

        /// <inheritdoc/>
        public ICopyable CreerInstance()
        {
            return new PalettesManager();
        }


        /// <inheritdoc/>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Init is empty at present. Loaded palettes are merged into the existing list, which
            // ChargerAvant clears first when saved palettes are present.
            Init();
            RetourAvecListErreur result = new();
            RetourAvecErreur ret = ChargerAvant(groupe);
            if (!ret.IsOperationReussie)
            {
                result.Add(ret);
                return result;
            }

            if (groupe.Contains(Ent.PaletteBuild.CLE))
            {
                // Each saved entry is rebuilt through InstancierIPalette from its key, and the
                // errors from each entry are collected and not thrown.
                result.AddRange(groupe.GetListAndRemove(_palettes, isChargerDepuisGray, args, Ent.PaletteBuild.CLE, null, x => InstancierIPalette(x.Cle)));
            }

            RetourAvecListErreur ret2 = ChargerApres();
            if (!ret2.IsOperationReussie)
                result.AddRange(ret2);
            return result;
        }

        /// <inheritdoc/>
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, _palettes, Ent.PaletteBuild.CLE);
        }

        /// <inheritdoc/>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            PalettesManager other = elementACopier as PalettesManager
                ?? throw new InterneException(IdentificationInterne.IdentificationsCenter + 51 + elementACopier.GetType() + " != " + GetType());
            // Replaces this manager's palettes with copies of the other's. The parent manager is
            // readonly and is not copied.
            Cloneur.CopyList(_palettes, other._palettes, copyArgs, null);
        }

        #endregion

        #region INIT

        private void Init()
        {

        }

        #endregion

        #endregion

        public string Cle => PalettesManagerBuild.CLE;
    }
}
