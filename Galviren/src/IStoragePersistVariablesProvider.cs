namespace Galviren;

/// <summary>
/// Interface for providing access to persisted variables within storage.
/// </summary>
public interface IStoragePersistVariablesProvider
{
    /// <summary>
    /// Retrieves a variable value based on a unique key.
    /// </summary>
    /// <param name="keyGlobalUnique">The unique identifier for the variable being retrieved.</param>
    /// <param name="valueIfNoExist">Optional. The value to return if the variable does not exist.</param>
    /// <returns>The value of the variable, or the provided default value if not found.</returns>
    string GetVariable(string keyGlobalUnique, string valueIfNoExist = null);

    /// <summary>
    /// Sets a variable within storage with a unique key and a specified value.
    /// </summary>
    /// <param name="keyGlobalUnique">The unique identifier for the variable being set.</param>
    /// <param name="value">The value to set for the specified variable.</param>
    /// <param name="doSave">Determines whether to save immediately after setting the variable. Default is true.</param>
    void SetVariable(string keyGlobalUnique, string value, bool doSave = true);

    /// <summary>
    /// Saves all variables to persistent storage.
    /// </summary>
    void SaveVariables();
}
