/*
 * Models a file or folder path as an ordered list of FichierExplorateur entries, plus a kind and a
 * separator. StringToPath parses text into entries, and PathAvecSeparateurManuel joins them back
 * into text. A leading root entry ("\\", "\" or, outside Windows, an empty name) marks an absolute
 * path, and StringToPath flags only the last entry as a file. GetPath returns either the joined
 * text or, for identifier paths, the last entry's Id. Charger and Enregistrer share the keys "P",
 * "FileType" and "Sep", and Charger then reads older keys through ProcessDonneeObsolete, so those
 * values override the new ones.
 */
using System.Linq;
using MyCore.FW.Attribut;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

#nullable enable

namespace MyKernel.BI.BI.Classe;

[ClasseAutomatized(Cle = "MyPath", HasPostCharger = true)]
public sealed class MyPath : ICopyable, IEnregistrable
{
    /// <summary>
    /// Entries run in order from root to leaf; the first may be a root marker rather than a real
    /// name.
    /// </summary>
    [ProprieteAutomatized("Paths", "$g => new FichierExplorateur()$", EnumCasDeCopie.ListeDObjet)]
    private List<FichierExplorateur> _paths;

    [ProprieteAutomatized("FileType", EnumIdentificationFichier.ArborescenceLocale, Desc: "Type des paths")]
    private EnumIdentificationFichier _fileType;

    [ProprieteAutomatized("Separator", @"\", Desc: "Separateur")]
    public string Separateur;

    /// <summary>
    /// Both separators are accepted when splitting or when testing for a trailing separator,
    /// whatever Separateur holds.
    /// </summary>
    private readonly List<string> _separator = new() { @"\", "/" };

    public MyPath(EnumIdentificationFichier type, string? separateur = null)
    {
        // InitInstance sets Separateur to "/", but the lines below replace every field, so the
        // constructor arguments decide the result.
        InitInstance();

        _fileType = type;
        _paths = [];
        // With no separator given, the running OS picks it: "\" on Windows, "/" elsewhere.
        Separateur = separateur ?? (SystemeExploitationHelper.SystemeExploitation == GalroVik.FW.MyEnum.EnumSystemeExploitation.Windows
            ? @"\"
            : "/");
    }

    public MyPath()
        : this(EnumIdentificationFichier.ArborescenceLocale, null)
    {
    }

    public MyPath(string chemin)
        : this(EnumIdentificationFichier.ArborescenceLocale, null)
    {
        // StringToPath also replaces Separateur from the text, so "a/b" gives "/" even on Windows.
        StringToPath(chemin);
    }

    internal IReadOnlyList<FichierExplorateur> ReadOnlyEntries => _paths;

    /// <summary>
    /// True when the first entry is the "\\" root marker that StringToPath adds.
    /// </summary>
    private bool IsRacineWindows()
    {
        return _paths.Count > 0 && _paths[0].Name == @"\\";
    }

    internal bool IsLastEntryFile()
    {
        return _paths.Any() && _paths.Last().IsFile;
    }

    public void StringToPath(string path)
    {
        // Null or empty input returns before the clear, so the existing entries stay.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        path = path.Trim();

        _paths.Clear();

        // Any "/" in the text picks "/" as the separator, even if backslashes appear too.
        Separateur = path.Contains("/", StringComparison.OrdinalIgnoreCase) ? "/" : @"\";

        // The "\\" test comes before "\" because every "\\" path also starts with "\".
        if (path.StartsWith(@"\\", StringComparison.OrdinalIgnoreCase))
        {
            Ajouter(new FichierExplorateur(false, @"\\",string.Empty));
        }
        else if (path.StartsWith(@"\", StringComparison.OrdinalIgnoreCase))
        {
            Ajouter(new FichierExplorateur(false, @"\", string.Empty));
        }
        else if (path.StartsWith("/", StringComparison.Ordinal) && SystemeExploitationHelper.SystemeExploitation != GalroVik.FW.MyEnum.EnumSystemeExploitation.Windows)
        {
            Ajouter(new FichierExplorateur(false, string.Empty, string.Empty)); // root of an absolute path outside Windows: joined, it gives the leading "/"
        }

        // A trailing separator makes the last name a folder. Example: "C:\dir\file.txt" gives
        // entries "C:", "dir" and the file "file.txt" with separator "\"; "/home/u/" outside
        // Windows gives an empty root, "home" and the folder "u" with separator "/".
        var isPathEndsWith = EndsWithSeparator(path, _separator);
        var names = path.Split(_separator.ToArray(), StringSplitOptions.RemoveEmptyEntries);

        for (int j = 0; j < names.Length; j++)
        {
            if (string.IsNullOrEmpty(names[j]))
            {
                continue;
            }

            var isFile = j == names.Length - 1 && !isPathEndsWith;  

            Ajouter(new FichierExplorateur(isFile, names[j], string.Empty));
        }
    }

    /// <summary>
    /// Null items and items with a null Name are dropped without error; an empty Name is kept,
    /// which the non-Windows root entry relies on.
    /// </summary>
    public void Ajouter(FichierExplorateur item)
    {
        if (item?.Name != null)
        {
            _paths.Add(item);
        }
    }

    /// <summary>
    /// Removes the last entry; does nothing on an empty path.
    /// </summary>
    public void Retirer()
    {
        if (_paths.Any())
        {
            _paths.RemoveAt(_paths.Count - 1);
        }
    }

    /// <summary>
    /// Like Retirer, but hands back the removed entry, or null when there are no entries.
    /// </summary>
    internal FichierExplorateur? PopLastEntry()
    {
        if (_paths.Any())
        {
            var res = _paths.Last();
            _paths.Remove(res);
            return res;
        }

        return null;
    }

    public void Vider()
    {
        _paths.Clear();
    }

    /// <summary>
    /// Extension of the last entry's name, or null when there are no entries.
    /// </summary>
    internal string? _GetExtension()
    {
        if (!_paths.Any())
        {
            return null;
        }

        return PathHelper.GetExtension(_paths.Last().Name); 
    }

    public bool IsVide()
    {
        return !_paths.Any();
    }

    /// <summary>
    /// Goes through GetPath, so it also triggers the root replacement done while building the text.
    /// </summary>
    internal bool HasNonEmptyPath()
    {
        return !StringHelper.IsStringNullOrEmpty(GetPath());
    }

    /// <summary>
    /// The Id form is used only when the kind is Identifiant and isGetSpecifique is true; every
    /// other call gets the joined text.
    /// </summary>
    public string GetPath(bool isGetSpecifique = false)
    {
        if (_fileType != EnumIdentificationFichier.Identifiant || !isGetSpecifique)
        {
            return PathAvecSeparateurManuel;
        }

        return PathIdentifiant;
    }

    /// <summary>
    /// For local and drive trees the folder comes from the joined text. For identifier paths it is
    /// the Id of the second-to-last entry, the parent of the leaf, and it needs at least two
    /// entries.
    /// </summary>
    internal string GetFolderName()
    {
        return _fileType switch
        {
            EnumIdentificationFichier.ArborescenceLocale or EnumIdentificationFichier.ArborescenceDrive => PathHelper.GetNomDossier(GetPath()) ?? string.Empty,
            EnumIdentificationFichier.Identifiant when _paths.Count > 1 => _paths[^2]?.Id ?? string.Empty,
            _ => string.Empty
        };
    }

    private string PathAvecSeparateurManuel
    {
        get
        {
            var res = string.Empty;

            if (!_paths.Any())
            {
                return res;
            }

            // This can rewrite _paths[0] in place, so the change persists after the getter
            // returns.
            ChangerRacinePathSiBesoin();

            var pathToProcess = _paths.ToList();

            // The root marker becomes a prefix and is removed from the list being joined, so no
            // separator is placed after it. Example: entries "\\", "srv", "share" with separator
            // "\" give "\\srv\share" before the trailing step. A "/" root, which
            // ChangerRacinePathSiBesoin produces, also writes "\\".
            if (_paths[0]?.Name.Equals(@"\\", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                res += @"\\";
                pathToProcess.RemoveAt(0);
            }
            else if (_paths[0]?.Name.Equals(@"/", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                res += @"\\";
                pathToProcess.RemoveAt(0);
            }
            else if (_paths[0]?.Name.Equals(@"\", StringComparison.OrdinalIgnoreCase) ?? false)
            {
                res += @"\";
                pathToProcess.RemoveAt(0);
            }

            res += string.Join(Separateur, pathToProcess.Select(z => z.Name));

            // Only folder paths go through InsureSeparatorFinal, and a bare "\" root is left as it
            // is.
            if (!IsLastEntryFile() && (!StringHelper.IsStringNullOrEmpty(res) && !res.Equals(@"\", StringComparison.OrdinalIgnoreCase)))
            {
                res = InsureSeparatorFinalHelper.InsureSeparatorFinal(res, Separateur);
            }

            return res;
        }
    }

    /// <summary>
    /// Returns an empty string when there are no entries or when the last entry's Id is null or
    /// empty.
    /// </summary>
    private string PathIdentifiant
    {
        get
        {
            if (!_paths.Any())
            {
                return string.Empty;
            }

            var res = _paths.Last()?.Id;

            if (!string.IsNullOrEmpty(res))
            {
                return res;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Compares the entry count, the IsFile flag at each position, the kind and the separator.
    /// Names and Ids are not compared, so "a/b/" and "x/y/" of the same kind count as equivalent.
    /// </summary>
    internal bool IsEquivalentTo(MyPath a)
    {
        if (ReadOnlyEntries.Count != a.ReadOnlyEntries.Count)
        {
            return false;
        }

        var isDifferent = ReadOnlyEntries.Where((t, i) => t.IsFile != a.ReadOnlyEntries[i].IsFile).Any();

        if (isDifferent)
        {
            return false;
        }

        return _fileType == a._fileType
               && string.Equals(Separateur, a.Separateur, StringComparison.InvariantCulture);
    }

    private static bool EndsWithSeparator(string path, IEnumerable<string> separator)
    {
        return separator.Any(z => path.EndsWith(z, StringComparison.OrdinalIgnoreCase));
    }

    private void ChangerRacinePathSiBesoin()
    {
        // If the first entry already equals the separator, or the separator is "\", there is
        // nothing to replace. Otherwise only a "\\" root is swapped, keeping its IsFile flag and Id.
        if (_paths[0]?.Name == Separateur || Separateur == @"\")
        {
            return;
        }

        if (!IsRacineWindows())
        {
            return;
        }

        // Example: with separator "/", the entries "\\", "srv" become "/", "srv".
        var toInsert = new FichierExplorateur(_paths[0].IsFile, Separateur, ReadOnlyEntries[0].Id);
        _paths.RemoveAt(0);
        _paths.Insert(0, toInsert);
    }

    /// <summary>
    /// Reads keys from an older save layout and removes them from the group. It runs after Charger
    /// has read "FileType" and "Sep", so any values found here win.
    /// </summary>
    private RetourAvecListErreur ProcessDonneeObsolete(GroupePersistantDico groupeRecupere)
    {
        var res = new RetourAvecListErreur();

        if (groupeRecupere.Contains("FromFichierExplorateur"))
        {
            var rec = groupeRecupere.GetProprieteAndRemove("FromFichierExplorateur", null, EnumIdentificationFichier.ArborescenceLocale);

            // A stored value equal to the enum's default, on a path whose root is "\\", is read as
            // ArborescenceDrive.
            if (rec == default && IsRacineWindows())
            {
                rec = EnumIdentificationFichier.ArborescenceDrive;
            }

            _fileType = rec;
        }

        if (groupeRecupere.Contains("SeparateurDeRemplacement"))
        {
            var rec = groupeRecupere.GetProprieteAndRemove("SeparateurDeRemplacement", null, "/");
            // An empty legacy separator is ignored, which keeps the one read from "Sep".
            if (!StringHelper.IsStringNullOrEmpty(rec))
            {
                Separateur = rec;
            }
        }

        return res;
    }

    public ICopyable CreerInstance()
    {
        return new MyPath();
    }

    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        // Resets to an empty list and default fields before reading, so nothing from the previous
        // state mixes into the loaded entries.
        InitInstance();

        var res = new RetourAvecListErreur();

        res.AddRange(groupe.GetListAndRemove(_paths, isChargerDepuisGray, args, "P", valeurParDefaut: d => new FichierExplorateur()));
        _fileType = groupe.GetProprieteAndRemove("FileType", null, EnumIdentificationFichier.ArborescenceLocale);
        Separateur = groupe.GetProprieteAndRemove("Sep", null, "/");

        var res2 = ProcessDonneeObsolete(groupe);

        if (!res2.IsOperationReussie)
        {
            res.AddRange(res2);
        }

        return res;
    }

    /// <summary>
    /// Writes the same keys that Charger reads, each with the default that Charger uses.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        groupe.AjouterFromList(args, ReadOnlyEntries, "P");
        groupe.AjouterValeur(_fileType, "FileType", EnumIdentificationFichier.ArborescenceLocale);
        groupe.AjouterValeur(Separateur, "Sep", "/");
    }

    public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
    {
        // Any other type throws InterneException naming both types.
        if (elementACopier is not MyPath toC)
        {
            throw new InterneException(Res.KO_CopyDifferentType + elementACopier.GetType() + Res.Et + GetType());
        }

        // Entries are copied through Cloneur.CopyList with copyArgs, while the kind and the
        // separator are plain assignments.
        Cloneur.CopyList(_paths, toC.ReadOnlyEntries, copyArgs);
        _fileType = toC._fileType;
        Separateur = toC.Separateur;
    }

    private void InitInstance()
    {
        _paths = new List<FichierExplorateur>();
        _fileType = EnumIdentificationFichier.ArborescenceLocale;
        Separateur = "/";
    }

    /// <summary>
    /// Persistence key, matching the Cle given in ClasseAutomatized.
    /// </summary>
    public string Cle => nameof(MyPath)!;
}
