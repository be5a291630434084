/*
 * Lists the display names of Visual C++ redistributables recorded under the machine-wide Windows
 * Installer registry keys. GetVCVersions concatenates three lazy registry scans, and each one
 * reads names through TryReadSubKey. Registry keys are opened only when the caller starts
 * enumerating, and they are released when that scan finishes or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace AlreRa
{
    class VCRedistSearch
    {
        /// <summary>
        /// Yields the results of the three scans in a fixed order. The two Dependencies scans can
        /// both return a name for the same subkey, so duplicates are possible.
        /// </summary>
        public IEnumerable<string> GetVCVersions()
        {
            foreach (var version in GetVCVersion2005_2013())
            {
                yield return version;
            }
            foreach (var version in GetVCVersion2012_2015())
            {
                yield return version;
            }
            foreach (var version in GetVCVersion20152019())
            {
                yield return version;
            }
        }

        /// <summary>
        /// Reports only the Products subkeys whose names exactly match an entry in this list, using
        /// their ProductName value.
        /// </summary>
        private IEnumerable<string> GetVCVersion2005_2013()
        {
            var guids = new List<string>
            {
                "1af2a8da7e60d0b429d7e6453b3d0182",
                "c1c4f01781cc94c4c8fb1542c0981a2a",
                "67D6ECF5CD5FBA732B8B22BAC8DE1B4D",
                "6E815EB96CCE9A53884E7857C57002F0",
                "1926E8D15D0BCE53481466615F760A7F",
                "1D5E3C0FEDA1E123187686FED06E995A",
            };

            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Products", false))
            {
                if (key == null) yield break;

                var keyNames = key.GetSubKeyNames();
                foreach (var keyName in keyNames)
                {
                    if (!guids.Contains(keyName)) continue;

                    if (TryReadSubKey(key, keyName, "ProductName", out var productName))
                        yield return productName;
                }
            }
        }

        /// <summary>
        /// Returns false without touching the registry when the subkey name is null or empty, which
        /// covers FirstOrDefault finding no match. A missing value falls back to "" and is also
        /// rejected, so true always comes with a non-empty string.
        /// </summary>
        private bool TryReadSubKey(RegistryKey key, string subKeyName, string readValueKey, out string value)
        {
            value = null;
            if (string.IsNullOrEmpty(subKeyName)) return false;

            using (var subKey = key.OpenSubKey(subKeyName, false))
            {
                if (subKey == null) return false;

                var tmp = subKey.GetValue(readValueKey, "")?.ToString();
                if (string.IsNullOrEmpty(tmp)) return false;
                value = tmp;
                return true;
            }
        }

        /// <summary>
        /// Same filter as the Products scan, but it reads DisplayName from the Dependencies key.
        /// </summary>
        private IEnumerable<string> GetVCVersion2012_2015()
        {
            var guids = new List<string>
            {
                "{ca67548a-5ebe-413a-b50c-4b9ceb6d66c6}",
                "{33d1fd90-4274-48a1-9bc1-97e33d9c2d6f}",
                "{050d4fc8-5d48-4b8f-8972-47c82c46020f}",
                "{f65db027-aff3-4070-886a-0d87064aabb1}",
                "{d992c12e-cab2-426f-bde3-fb8c53950b0d}",
                "{e2803110-78b3-4664-a479-3611a381656a}",
            };
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies", false))
            {
                if (key == null) yield break;

                var keyNames = key.GetSubKeyNames();
                foreach (var keyName in keyNames)
                {
                    if (!guids.Contains(keyName)) continue;

                    if (TryReadSubKey(key, keyName, "DisplayName", out var name))
                        yield return name;
                }
            }
        }

        /// <summary>
        /// Picks at most one x64 entry and one x86 entry, whatever their GUIDs are.
        /// </summary>
        private IEnumerable<string> GetVCVersion20152019()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\Dependencies", false))
            {
                if (key == null) yield break;
                var keyNames = key.GetSubKeyNames();
                // Descending string order, not numeric order, picks the winner:
                // "VC,redist.x64,amd64,14.20…" sorts above "…14.16…", so the later name is chosen.
                var keyName = keyNames.Where(m => m.StartsWith("VC,redist.x64,amd64,14")).OrderByDescending(m => m).FirstOrDefault();
                var keyName1 = keyNames.Where(m => m.StartsWith("VC,redist.x86,x86,14")).OrderByDescending(m => m).FirstOrDefault();
                // A null keyName is rejected inside TryReadSubKey, so one architecture can be
                // missing while the other is still returned.
                if (TryReadSubKey(key, keyName, "DisplayName", out var name))
                    yield return name;

                if (TryReadSubKey(key, keyName1, "DisplayName", out var name1))
                    yield return name1;
            }
        }
    }
}
