/*
 * Keeps the interface language in memory and saves it as a small XML file named Language under the
 * root folder. Loading reads the Etat attribute of the file's first element. It falls back to the
 * current culture when the file is absent, when the attribute is empty or cannot be parsed, or
 * when reading throws. Saving writes the value as its integer, which Enum.TryParse also accepts,
 * so a saved choice reads back the same. ChangerLangue changes only memory; the choice reaches
 * disk only through a separate EnregistrerLangue call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using MyFile.Data.Helper;
using MyTranslation.FW.MyEnum;

namespace MyTranslation.FW.Classe;

public sealed class ManagerLangue {
    public const string LANGUAGE = "Language";
    public const string SETTINGS = "Settings";

    private readonly string dossierRacine;
    private          EnumLangue langueEnCours;

    /// <summary>
    /// When isChargerLangue is false, the language stays at the enum's default value until
    /// ChangerLangue is called.
    /// </summary>
    public ManagerLangue(string dossierRacine, bool isChargerLangue) {
        this.dossierRacine = dossierRacine;
        if (isChargerLangue) {
            ChargerLangue(RecupererLangue());
        }
    }
    

    public EnumLangue LangueEnCours => langueEnCours;

    private void ChargerLangue(EnumLangue langue) {
        langueEnCours = langue;
    }


    public void ChangerLangue(EnumLangue langue) {
        ChargerLangue(langue);
    }

    public EnumLangue GetLangueEffectivePourFormule(EnumLanguePourFormule? parDefaut) {
        // A null argument becomes the enum's zero value, so it takes whichever case that value
        // matches.
        EnumLanguePourFormule valeur = parDefaut.GetValueOrDefault();
        switch (valeur) {
            case EnumLanguePourFormule.Francais: return EnumLangue.Francais;
            case EnumLanguePourFormule.Anglais: return EnumLangue.Anglais;
            case EnumLanguePourFormule.EnCours: return LangueEnCours;
            default:
                throw new ArgumentOutOfRangeException(nameof(parDefaut), valeur, null);
        }
    }

    private EnumLangue RecupererLangue() {
        EnumLangue etat;
        try {
            string cheminFichier = PathHelper.Combiner(dossierRacine, LANGUAGE);
            if (FileHelper.IsFichierExiste(cheminFichier)) {
                using XmlReader reader = XmlReader.Create(cheminFichier);
                // Read moves to the first node; files written by EnregistrerLangue have no XML
                // declaration, so that node is the Settings element.
                reader.Read();
                string xmlEtat = reader.GetAttribute("Etat");
                
                if (!string.IsNullOrEmpty(xmlEtat) && Enum.TryParse(xmlEtat, out EnumLangue langue)) {
                    etat = langue;
                }
                else {
                    etat = GetLangueSelonCulture();
                }
            }
            else {
                etat = GetLangueSelonCulture();
            }
        }
        catch (Exception) {
            
            etat = GetLangueSelonCulture();
            
        }
        return etat;
    }

    /// <summary>
    /// French when the current culture is French, English otherwise.
    /// </summary>
    private static EnumLangue GetLangueSelonCulture() {
        if (string.Equals(CultureInfo.CurrentCulture.TwoLetterISOLanguageName, EnumLangueHelper.GetIsoCulture(EnumLangue.Francais), StringComparison.OrdinalIgnoreCase)) {
            return EnumLangue.Francais;
        }
        return EnumLangue.Anglais;
    }

    public void EnregistrerLangue(EnumLangue langue) {
        try {
            string cheminFichier = PathHelper.Combiner(dossierRacine, LANGUAGE);

            // The old file is deleted before writing, and any exception here is swallowed, so the
            // caller gets no sign that the file was not written.
            if (FileHelper.IsFichierExiste(cheminFichier)) {
                FileHelper.SupprimerFichier(cheminFichier);
            }
            
            using var stream = new StreamWriter(cheminFichier);
            var node = new XElement(SETTINGS);
            node.SetAttributeValue("Etat", (int)langue);

            stream.Write(node);
        }
        catch (Exception ) { }
    }
}
