/*
 * Holds one spreadsheet cell: its value, display mask, layout flags, formats, alerts, sparkline
 * counts, validation zone, parent values and merge state, and writes it to or rebuilds it from a
 * binary stream. The two shorter constructors forward to the main one with no record or series id
 * and with the series flag off. The main constructor chooses the mask from the disposition flags
 * and records format and alert tags through SetFormat and SetAlerte. The reader constructor
 * restores those tags but not the format, secondary format or alert objects, nor the zoom record,
 * and it relies on ToBinaire writing the same fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyException.FW.Helper;
using GalroVik.FW.BinarySerialisable;
using GalroVik.FW.BinarySerialisable.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyKernel.BI.Moteur.Classe;

public sealed partial class CelluleTableur : IReadOnlyCelluleTableur, IBinarySerialisable
{
    readonly EspionGC _espionGc;

    readonly string _identifiantSerie;

    readonly bool _isIgnoredForSeries;

    readonly string _masque;

    IReadOnlyFormat _format;

    IReadOnlyFormat _formatSecondaire;

    EnumDisposition? _disposition;

    object _valeur;

    int _nbSparklineLigne;

    int _nbSparklineColonne;

    int _nbValeursSparkline;

    int _nbValeursSparklineASauter;

    IReadOnlyCollection<IAlerte> _alertes;

    ZoneValidation? _isZoneValidation;

    object _valeursZoneValidation;

    EnumSensFusion _sens;

    readonly List<object> _valeursParentes;

    bool _isDrill;

    bool _isFusion;

    bool _isCelluleAEnlever;

    readonly IReadOnlyEnregistrement _enregistrementPourZoom;

    /// <summary>
    /// Dans le cas du capteur, on peut éventuellement outrepasser le masque excel si il est forcé.
    /// </summary>
    /// <param name="format"></param>
    /// <param name="valeur"></param>
    /// <param name="masque"></param>
    /// <param name="disposition"></param>
    /// <param name="isForcerMasque"></param>
    public CelluleTableur(IReadOnlyFormat format, object valeur, string masque, EnumDisposition? disposition, bool isForcerMasque): this(null, format, valeur, masque, disposition, null, null, false, isForcerMasque)
    {
    }

    /// <summary>
    /// Cellule qui porte une alerte (ou aucune), au masque non forcé.
    /// </summary>
    public CelluleTableur(IReadOnlyFormat format, object valeur, string masque, EnumDisposition? disposition, IAlerte alerte): this(null, format, valeur, masque, disposition, alerte == null ? null : new[] { alerte }, null, false, false)
    {
    }

    /// <summary>
    /// Dans le cas du capteur, on peut éventuellement outrepasser le masque excel si il est forcé.
    /// </summary>
    /// <param name="enregistrement"></param>
    /// <param name="format"></param>
    /// <param name="valeur"></param>
    /// <param name="masque"></param>
    /// <param name="disposition"></param>
    /// <param name="alertes"></param>
    /// <param name="identifiantSerie"></param>
    /// <param name="isIgnoredForSeries"></param>
    /// <param name="isForcerMasque"></param>
    public CelluleTableur(Enregistrement enregistrement, IReadOnlyFormat format, object valeur, string masque, EnumDisposition? disposition, IReadOnlyCollection<IAlerte> alertes, string identifiantSerie, bool isIgnoredForSeries, bool isForcerMasque)
    {
        // Only the main constructor creates this watcher, passing it the cell itself.
        _espionGc = EspionGC.Creer(this);
        Sens = EnumSensFusion.Aucun;
        _valeursParentes = new List<object>();
        // SetFormat stores both the format and its execution id as _tagFormat; a null format
        // leaves the tag empty.
        SetFormat(format);
        Valeur = valeur;
        // A forced mask is always kept. Otherwise, a disposition that lacks MasquerValeursEnErreur
        // but has either forced-error flag replaces the given mask with the error mask tag:
        // isForcerMasque false with ForcerAfficherErreurExcel gives the error tag, while the same
        // disposition with isForcerMasque true keeps the caller's mask.
        if (!isForcerMasque && disposition != null && !disposition.Value.Has(EnumDisposition.MasquerValeursEnErreur))
        {
            if (disposition.Value.Has(EnumDisposition.ForcerAfficherErreurExcel) || disposition.Value.Has(EnumDisposition.ForcerAfficherErreurPCapitalFormula))
            {
                _masque = EnumTypeMasque.Erreur.GetTag();
            }
            else
            {
                _masque = masque;
            }
        }
        else
        {
            _masque = masque;
        }

        // A null collection, which the single-alert constructor passes for a null alert, leaves
        // Alertes null and the tag array empty.
        SetAlerte(alertes);

        Disposition = disposition;
        _identifiantSerie = identifiantSerie;
        _isIgnoredForSeries = isIgnoredForSeries;
        _enregistrementPourZoom = enregistrement;
    }

    internal CelluleTableur(MyBinaryReader reader)
    {
        // Each read must match ToBinaire's write at the same position; moving or adding a field on
        // one side only shifts every value read after it.
        _identifiantSerie = reader.ReadString();
        _isIgnoredForSeries = reader.ReadBoolean();
        _masque = reader.ReadString();
        Disposition = reader.ReadNullable<EnumDisposition>();
        Valeur = reader.ReadObject();
        NbSparklineLigne = reader.ReadInt32();
        NbSparklineColonne = reader.ReadInt32();
        NbValeursSparkline = reader.ReadInt32();
        NbValeursSparklineASauter = reader.ReadInt32();
        ZoneValidation = reader.ReadBinaryEnregistreableNullable(x => (ZoneValidation)x);
        ValeursZoneValidation = reader.ReadObject();
        Sens = reader.ReadEnum<EnumSensFusion>();
        _valeursParentes = reader.ReadList();
        IsDrill = reader.ReadBoolean();
        IsFusion = reader.ReadBoolean();
        // The private overload is needed here because the public SetIsCelluleAEnlever can only set
        // the flag to true.
        SetIsCelluleAEnlever(reader.ReadBoolean());
        // Only tags come back: Format, FormatSecondaire and Alertes stay null after reading, so
        // code working on a read cell must use GetTagFormat, GetTagFormatSecondaire and
        // GetTagsAlerte.
        _tagFormat = reader.ReadString();
        _tagFormatSecondaire = reader.ReadString();
        _tagsAlerte = reader.ReadStringArray();
    }

    public void ToBinaire(MyBinaryWriter writer)
    {
        // EnregistrementPourZoom is not written, and the format and alert objects are written only
        // as their tags.
        writer.Write(IdentifiantSerie);
        writer.Write(IsIgnoredForSeries);
        writer.Write(Masque);
        writer.WriteNullable(Disposition);
        writer.WriteObject(Valeur);
        writer.Write(NbSparklineLigne);
        writer.Write(NbSparklineColonne);
        writer.Write(NbValeursSparkline);
        writer.Write(NbValeursSparklineASauter);
        writer.WriteBinaryEnregistrableNullable(ZoneValidation);
        writer.WriteObject(ValeursZoneValidation);
        writer.WriteEnum(Sens);
        writer.WriteList(_valeursParentes);
        writer.Write(IsDrill);
        writer.Write(IsFusion);
        writer.Write(IsCelluleAEnlever);
        writer.Write(_tagFormat);
        // The secondary format tag is taken from the stored tag, which is an empty string
        // when no secondary format was set, as SetFormatSecondaire would store.
        writer.Write(_tagFormatSecondaire);
        // The stored alert tags are written, an empty array when no alerts were set, so the reader always gets an array.
        writer.WriteStringArray(_tagsAlerte ?? Array.Empty<string>());
    }

    public string IdentifiantSerie => _identifiantSerie;

    public bool IsIgnoredForSeries => _isIgnoredForSeries;

    public string Masque => _masque;

    public IReadOnlyFormat Format
    {
        get => _format;
        private set => _format = value;
    }

    public IReadOnlyFormat FormatSecondaire
    {
        get => _formatSecondaire;
        private set => _formatSecondaire = value;
    }

    public EnumDisposition? Disposition
    {
        get => _disposition;
        private set => _disposition = value;
    }

    /// <summary>
    /// Disposition has a private setter, so outside callers can replace it with a value but cannot
    /// clear it back to null.
    /// </summary>
    public void SetDisposition(EnumDisposition disposition) => Disposition = disposition;

    public object Valeur
    {
        get => _valeur;
        set => _valeur = value;
    }

    public int NbSparklineLigne
    {
        get => _nbSparklineLigne;
        set => _nbSparklineLigne = value;
    }

    public int NbSparklineColonne
    {
        get => _nbSparklineColonne;
        set => _nbSparklineColonne = value;
    }

    public int NbValeursSparkline
    {
        get => _nbValeursSparkline;
        set => _nbValeursSparkline = value;
    }

    public int NbValeursSparklineASauter
    {
        get => _nbValeursSparklineASauter;
        set => _nbValeursSparklineASauter = value;
    }

    public IReadOnlyCollection<IAlerte> Alertes
    {
        get => _alertes;
        private set => _alertes = value;
    }

    public ZoneValidation? ZoneValidation
    {
        get => _isZoneValidation;
        set => _isZoneValidation = value;
    }

    /// <summary>
    /// Converting the nullable struct gives null when no zone is set, otherwise a boxed copy whose
    /// changes do not reach this cell.
    /// </summary>
    public IReadOnlyZoneValidation ReadOnlyZoneValidation => ZoneValidation;

    public object ValeursZoneValidation
    {
        get => _valeursZoneValidation;
        set => _valeursZoneValidation = value;
    }

    public EnumSensFusion Sens
    {
        get => _sens;
        set => _sens = value;
    }

    public IReadOnlyList<object> ValeursParentes => _valeursParentes;

    public void AjouterValeursParentes(params object[] valeurs) => _valeursParentes.AddRange(valeurs);

    public bool IsDrill { get => _isDrill; set => _isDrill = value; }

    public bool IsFusion { get => _isFusion; set => _isFusion = value; }

    /// <summary>
    /// Example: with IsFusion true and a null Valeur, the cell counts as mergeable only under
    /// SpaceCalculTotalY or SpaceCalculTotalX; with any non-null Valeur it counts whatever the
    /// disposition.
    /// </summary>
    public bool IsFusionnable => IsFusion && (Disposition.IsIn(EnumDisposition.SpaceCalculTotalY, EnumDisposition.SpaceCalculTotalX) || Valeur != null);

    public bool IsCelluleAEnlever => _isCelluleAEnlever;

    
    /// <summary>
    /// Outside code can only mark the cell for removal; the flag goes back to false only when the
    /// reader constructor restores a stored false.
    /// </summary>
    public void SetIsCelluleAEnlever() => SetIsCelluleAEnlever(true);

    void SetIsCelluleAEnlever(bool a) => _isCelluleAEnlever = a;


    public IReadOnlyEnregistrement EnregistrementPourZoom => _enregistrementPourZoom;

    string _tagFormat = string.Empty;
    public string GetTagFormat() => _tagFormat;


    /// <summary>
    /// Format's setter is private, so outside the class this is how the format changes, and it
    /// keeps _tagFormat matching the format's IdentifiantPourExecution.
    /// </summary>
    public void SetFormat(IReadOnlyFormat format)
    {
        Format = format;
        _tagFormat = Format?.IdentifiantPourExecution ?? String.Empty;
    }
    
    string _tagFormatSecondaire = string.Empty;
    public string GetTagFormatSecondaire() => _tagFormatSecondaire;

    /// <summary>
    /// The constructors never call this, so a newly built cell has no secondary format and an empty
    /// secondary tag until it is called.
    /// </summary>
    public void SetFormatSecondaire(IReadOnlyFormat format)
    {
        FormatSecondaire = format;
        _tagFormatSecondaire = FormatSecondaire?.IdentifiantPourExecution ?? String.Empty;
    }

    string[] _tagsAlerte = Array.Empty<string>();
    public string[] GetTagsAlerte() => _tagsAlerte;

    public void SetAlerte(IReadOnlyCollection<IAlerte> alertes)
    {
        Alertes = alertes;
        // Each alert contributes its Tag in collection order, so alerts tagged A and B give the
        // array [A, B]; null alerts give an empty array.
        _tagsAlerte = Alertes?.Select(x => x.Tag).ToArray()?? Array.Empty<string>();
    }
}
