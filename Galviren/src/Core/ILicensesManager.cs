using System.Collections.Generic;

namespace Galviren.Core;

/// <summary>
/// Rozhranie pre správu licencií.
/// </summary>
public interface ILicensesManager
{
    /// <summary>
    /// Returns a list, because several licences can share one type.
    /// </summary>
    List<License> GetLicense(byte licenseType);
    List<string> GetLicenses();
    /// <summary>
    /// Takes the same hash as LoadLicenses and AddLicense, so the licences are checked against that
    /// key.
    /// </summary>
    void SetLicenses(List<string> licences, string hash);
    void ClearLicenses();
    
    /// <summary>
    /// The bool result reports whether the licence was added.
    /// </summary>
    bool AddLicense(string licence, string hash);
    bool RemoveLicense(string licence);
    /// <summary>
    /// The hash is optional here, unlike in AddLicense and SetLicenses.
    /// </summary>
    void ValidLicenses(int licenseType, string hash = null);
    
    /// <summary>
    /// Načítanie uložených licencií zo storage.
    /// </summary>
    /// <param name="hash">Súkromný kľúč.</param>
    void LoadLicenses(IStoragePersistVariablesProvider storagePersistVariablesProvider, string hash);
    
    /// <summary>
    /// Uloženie aktuálnych licencií do storage.
    /// </summary>
    void SaveLicenses(IStoragePersistVariablesProvider storagePersistVariablesProvider);
}
