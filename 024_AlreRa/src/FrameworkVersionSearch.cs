/*
 * Reports the newest .NET Framework version found in the 32-bit view of the local machine
 * registry. GetMaxVersion first reads the Release value under NDP\v4\Full and maps it through
 * GetFxVersionFromRelease to a label such as "v4.7.2". Only when that yields nothing does it walk
 * the NDP subkeys with GetVersionFromRegistry and take the last string produced, or an empty
 * string if there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace AlreRa
{
    /// <summary>
    /// 描述：查找.net framework版本
    /// </summary>
    internal class FrameworkVersionSearch
    {
        public string GetMaxVersion()
        {
            string version = Get45PlusFromRegistry();
            if (!string.IsNullOrEmpty(version))
            {
                return version;
            }
            // LastOrDefault follows the order in which the registry lists the NDP subkeys, not a
            // numeric comparison of versions.
            version = GetVersionFromRegistry().LastOrDefault();
            return version ?? string.Empty;
        }

        // Checking the version using >= will enable forward compatibility,
        // however you should always compile your code on newer versions of
        // the framework to ensure your app works the same.
        private string Get45PlusFromRegistry()
        {
            // A missing key or missing Release value returns null. A Release below the lowest
            // threshold also ends as null, because the "v" prefix is added only to a non-empty
            // result.
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (key != null && key.GetValue("Release") != null)
                {
                    // Release is stored as a DWORD and comes back as a boxed int, which the direct
                    // cast unwraps.
                    string fxRelease = GetFxVersionFromRelease((int)key.GetValue("Release"));
                    if (!string.IsNullOrEmpty(fxRelease))
                    {
                        fxRelease = "v" + fxRelease;
                    }
                    return fxRelease;
                }
                else
                {
                    return null;
                }
            }
        }

        private IEnumerable<string> GetVersionFromRegistry()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    // Both v4 and v4.0 keys are reported as the fixed string "v4.0" without
                    // reading their values or subkeys.
                    if (versionKeyName == "v4" || versionKeyName == "v4.0")
                    {
                        yield return "v4.0";
                        continue;
                    }

                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string name = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // full stays null when Install is present but not "1", or is "1" with no
                        // SP. For example, key "v2.0" with Version "2.0.1", SP "2" and Install "1"
                        // gives "v2.0  2.0.1  SP2".
                        string full = null;
                        if (string.IsNullOrEmpty(install))
                        {
                            full = versionKeyName + "  " + name;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(sp) && install == "1")
                            {
                                full = versionKeyName + "  " + name + "  SP" + sp;
                            }
                        }

                        // A key with no Version of its own is treated as a container and its
                        // subkeys are described instead; a key that has a Version but produced no
                        // full string yields nothing.
                        if (string.IsNullOrEmpty(name))
                        {
                            foreach (string subKeyName in versionKey.GetSubKeyNames())
                            {
                                RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                                name = (string)subKey.GetValue("Version", "");
                                // Only the sp assignment depends on this check, so a subkey
                                // without a Version keeps the SP read from the previous key.
                                if (!string.IsNullOrEmpty(name))
                                    sp = subKey.GetValue("SP", "").ToString();
                                install = subKey.GetValue("Install", "").ToString();
                                string subFull = null;
                                if (string.IsNullOrEmpty(install))
                                {
                                    // With no Install value, the parent key name is used here, not
                                    // the subkey name.
                                    subFull = versionKeyName + "  " + name;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(sp) && install == "1")
                                    {
                                        subFull = " " + subKeyName + "  " + name + "  SP" + sp;
                                    }
                                    else if (install == "1")
                                    {
                                        subFull = " " + subKeyName + "  " + name;
                                    }
                                }
                                if (!string.IsNullOrEmpty(subFull))
                                {
                                    if (string.IsNullOrEmpty(full))
                                    {
                                        yield return subFull;
                                    }
                                    else
                                    {
                                        // Example: parent "v9" with no Version or Install gives
                                        // full "v9  ". Subkey "Client" with Version "9.1", Install
                                        // "1" and no SP gives " Client  9.1", so the result is "v9
                                        // Client  9.1".
                                        yield return "" + full.Trim() + " " + subFull;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(full))
                            {
                                yield return full;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks thresholds from highest to lowest and returns the first one the key reaches. For
        /// example, 461814 passes 528040 and stops at 461808, giving "4.7.2", while any key below
        /// 378389 gives null.
        /// </summary>
        internal static string GetFxVersionFromRelease(int releaseKey)
        {
            if (releaseKey >= 528040)
                return "4.8 or later";
            if (releaseKey >= 461808)
                return "4.7.2";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            // This line should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return null;
        }
    }
}
