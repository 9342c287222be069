/*
 * Holds the license codes entered for this program, each mapped to the License candidates decoded
 * for every supported app id, and answers whether a device type is covered. ValidLicenses checks
 * the candidates of one type, newest expiry first, and reports the most relevant failure as a
 * MessageException. Warnings about near expiry are also raised as exceptions. Codes are persisted
 * as one semicolon-joined variable, preferring the global profile storage over the provider passed
 * in, and are copied once from legacy keys when that variable is empty.
 */
using Galviren.Devices;
using Galviren.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galviren.Core
{
    internal class LicensesManager : ILicensesManager
    {
        /// <summary>
        /// Keyed by the raw code string, so adding the same code again replaces its candidates
        /// instead of duplicating them.
        /// </summary>
        readonly Dictionary<string, List<License>> _licences = new Dictionary<string, List<License>>();

        private readonly IStoragePersistVariablesProvider storagePersistVariablesProvider;
        private readonly LicenseWork licenceWork = new LicenseWork();

        #region Working with licenses.

        public List<License> GetLicense(byte licenseType)
        {
            // Candidates flagged IsError are excluded, so one code contributes at most one entry
            // per supported app id.
            return _licences.Values.SelectMany(c => c).Where(l => l.Value1 == licenseType && l.IsError == false).ToList();
        }

        public bool AddLicense(string licence, string hash)
        {
            if (String.IsNullOrEmpty(licence))
                return false;

            // A code that fails to decode under every app id is still stored, with an empty list,
            // and the method still returns true.
            _licences[licence] = licenceWork.DecodeLicenceCandidates(licence, hash);
            return true;
        }

        public bool RemoveLicense(string licence)
        {
            if (String.IsNullOrEmpty(licence))
                return false;

            return _licences.Remove(licence);
        }

        public void SetLicenses(List<string> licences, string hash)
        {
            // Replaces the whole set, so codes that are missing from the list are dropped.
            ClearLicenses();

            foreach (var code in licences)
            {
                AddLicense(code, hash);
            }
        }

        public List<string> GetLicenses()
        {
            return _licences.Keys.ToList();
        }

        public void ValidLicenses(int value1, string hash = null)
        {
            // Newest expiry comes first, so the first candidate that passes is the latest one.
            var licenses = GetLicense((byte)value1)?.OrderByDescending(l => l.ExspLicencia).ToList();

            if (licenses == null || licenses.Count == 0)
                throw new Tools.MessageException(Resources.GalvirenNotEntryDeviceLicense, System.Diagnostics.TraceEventType.Error);

            Tools.MessageException error = null;
            Tools.MessageException hashMatchError = null;

            // The expiring warning is also a MessageException, so an expiring candidate counts as
            // a failure here and older candidates are still tried.
            foreach (var license in licenses)
            {
                try
                {
                    ValidLicense(license, hash);
                    return;
                }
                catch (Tools.MessageException outerEx)
                {
                    error ??= outerEx;

                    // The error from a candidate whose hash matches is preferred, so the message
                    // concerns the user's own license rather than a candidate decoded under the
                    // other app id.
                    if (hashMatchError == null && IsHashMatch(license, hash))
                        hashMatchError = outerEx;
                }
            }

            if ((hashMatchError ?? error) != null)
                throw (hashMatchError ?? error);
        }

        private bool IsHashMatch(License license, string hash)
        {
            // A license that is already valid counts as a match; any other license is revalidated
            // against the check value computed for its app id.
            if (license.IsValid)
                return true;

            if (string.IsNullOrEmpty(hash))
                return false;

            return license.ValidLicense(licenceWork.GetHash(hash, AppIdOf(license)), 45).IsValid;
        }

        /// <summary>
        /// An AppId of 0 is treated as the legacy id.
        /// </summary>
        private static byte AppIdOf(License license) => license.AppId == 0 ? LicenseWork.AppIdLegacy : license.AppId;

        public void ValidLicense(License license, string hash = null)
        {
            if (license == null)
                throw new Tools.MessageException(Resources.GalvirenNotEntryDeviceLicense, System.Diagnostics.TraceEventType.Error);

            // Only an invalid license is revalidated with the supplied hash.
            if (!license.IsValid && !string.IsNullOrEmpty(hash))
            {
                byte hashDecoded = licenceWork.GetHash(hash, AppIdOf(license));
                license = license.ValidLicense(hashDecoded, 45);
            }

            // The checks run in the order invalid, expired, expiring, and the first one that
            // applies is thrown. Expiring uses Warning severity and puts the day count in its
            // message.
            if (!license.IsValid)
                throw new Tools.MessageException(Resources.GalvirenNotValidDeviceLicense, System.Diagnostics.TraceEventType.Error);

            if (license.IsExspired)
                throw new Tools.MessageException(Resources.GalvirenNotValidDeviceLicenseExspired, System.Diagnostics.TraceEventType.Error);

            if (license.IsExspiring)
                throw new Tools.MessageException(string.Format(Resources.GalvirenDeviceLicenseExpiring, license.ExspInDays), System.Diagnostics.TraceEventType.Warning);
        }

        public void SaveLicenses(IStoragePersistVariablesProvider storagePersistVariablesProvider)
        {
            if (storagePersistVariablesProvider == null)
                throw new ArgumentNullException(nameof(storagePersistVariablesProvider));

            // Only codes with at least one non-error candidate are saved, so a code that decoded
            // under no app id disappears on save.
            var codes = _licences.Where(kv => kv.Value.Any(l => l.IsError == false)).Select(kv => kv.Key).ToList();

            string codesString = string.Join(";", codes);

            GlobalGalviren.ServerManager.LogAction(string.Format(Resources.LicensesSaved, codesString));
            (GlobalGalviren.ProfileStorage ?? storagePersistVariablesProvider).SetVariable("galviren.lics", codesString, true);
        }

        public void LoadLicenses(IStoragePersistVariablesProvider storagePersistVariablesProvider, string hash)
        {
            if (storagePersistVariablesProvider == null)
                throw new ArgumentNullException(nameof(storagePersistVariablesProvider));

            var target = GlobalGalviren.ProfileStorage ?? storagePersistVariablesProvider;
            string variable = target.GetVariable("galviren.lics", null);

            // Fallback: v novom storage ešte nie sú licencie - prevezmú sa zo starých kľúčov.
            if (string.IsNullOrEmpty(variable))
            {
                // Migration runs only when the new variable is empty or missing.
                variable = MigrateLegacyLicenses(storagePersistVariablesProvider, target);
            }

            if (string.IsNullOrEmpty(variable))
            {
                return;
            }

            // Doubled or trailing semicolons produce no empty codes.
            var codes = variable.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Loading replaces any codes already held and decodes them with the hash passed here.
            SetLicenses(codes, hash);
        }

        /// <summary>
        /// Skopíruje licencie zo starých kľúčov do nového storage.
        /// </summary>
        private static string MigrateLegacyLicenses(IStoragePersistVariablesProvider legacyStorage, IStoragePersistVariablesProvider targetStorage)
        {
            try
            {
                var all = new List<string>();
                // Collects codes from every legacy key, then trims them and drops blanks and
                // duplicates before writing them as the new variable.
                foreach (var legacyKey in GlobalGalviren.LegacyStorKeys("galviren.lics"))
                {
                    var value = legacyStorage.GetVariable(legacyKey, null as string);
                    if (string.IsNullOrEmpty(value))
                        continue;

                    all.AddRange(value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                }

                var licenses = all.Select(l => l.Trim()).Where(l => l.Length > 0).Distinct().ToList();
                if (licenses.Count == 0)
                    return null;

                var migrated = string.Join(";", licenses);
                // Once this is written, later loads find the new variable and skip the legacy
                // keys.
                targetStorage.SetVariable("galviren.lics", migrated, true);
                GlobalGalviren.ServerManager.LogAction($"Licencie zmigrovane zo starych klucov ({licenses.Count}): {migrated}");
                return migrated;
            }
            catch (Exception ex)
            {
                // A failure during migration is reported and treated as no licenses, so
                // LoadLicenses returns without loading anything.
                GlobalGalviren.HandleException(ex);
                return null;
            }
        }
        
        public void ClearLicenses()
        {
            _licences.Clear();
        }

        #endregion
    }
}
