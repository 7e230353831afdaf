/*
 * Loads an AWS-style INI configuration file into named profiles as soon as the object is created,
 * and throws if the path fails the existence check. Each named section becomes a Profile. The keys
 * listed in KeyMap are stored under their mapped names, and a credential_source matching
 * Ec2InstanceMetadata sets UseEC2Roles to "true"; all other keys are dropped. The file's
 * modification time is kept in lastModified, and an IOException while reading it leaves the
 * previous value.
 */
using System;
namespace OAuthClient {
#pragma warning disable format
using MelmeTro;

using System.IO;
#pragma warning restore format

internal class ProfileConfigReader {
    /// <summary>
    /// Translates INI key names into the attribute names profiles store, for example "role_arn"
    /// becomes "RoleARN".
    /// </summary>
    static VariableDictionary<string, string> KeyMap;

    static ProfileConfigReader() {
        KeyMap = new VariableDictionary<string, string>();
        KeyMap.S("aws_access_key_id", "AccessKey");
        KeyMap.S("aws_secret_access_key", "SecretKey");
        KeyMap.S("aws_session_token", "SecurityToken");
        KeyMap.S("role_arn", "RoleARN");
        KeyMap.S("mfa_serial", "MfaSerialNumber");
    }

    readonly string configPath;

    long lastModified;

    readonly VariableDictionary<string, ProfileConfigReader.Profile> profiles = new VariableDictionary<string, ProfileConfigReader.Profile>();
    public ProfileConfigReader(string path) {
        configPath = path;
        Load();
    }

    void Load() {
        if (!StringUtil2.cT(configPath)) {
            throw new MelmeTro.MIRORELException(
                "AWSConfigurationReader",
                "Can't find configuration file in " + configPath);
        }

        var ini = IniFile.Load(configPath);
        try {
            lastModified = StringUtil2.E(configPath);
        } catch (IOException) {
        }

        foreach (string section in ini.GetSectionNames()) {
            if (!StringUtil2.Tk(section)) {
                var profile = new ProfileConfigReader.Profile();
                var keys = ini.GetKeys(section);
                foreach (string key in keys) {
                    if (KeyMap.ContainsKey((object)key)) {
                        profile.SetValue(KeyMap.N(key), ini.GetValue(section, key));
                    } else if ("credential_source".Equals(key) && StringUtil2.kC(
                            "Ec2InstanceMetadata",
                            ini.GetValue(section, key))) {
                        profile.SetValue("UseEC2Roles", "true");
                    }
                }

                profiles.S(section, profile);
            }
        }
    }

    public VariableDictionary<string, ProfileConfigReader.Profile> GetProfiles() { return profiles; }

    /// <summary>
    /// Holds one section's settings under their translated names. A repeated SetValue call with the
    /// same key goes through values.S.
    /// </summary>
    public sealed class Profile {
        public void SetValue(string key, string value) { values.S(key, value); }

        public string GetValue(string key) { return values.N(key); }

        readonly VariableDictionary<string, string> values = new VariableDictionary<string, string>();
    }
}
}
