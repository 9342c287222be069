using Galviren;
using Newtonsoft.Json;
using System.IO;

namespace Galviren.Storage;

/// <summary>
/// Class FileStoragePersistVariablesProvider.
/// </summary>
public class FileStoragePersistVariablesProvider : IStoragePersistVariablesProvider
{
    private readonly JsonSerializerSettings _options = new JsonSerializerSettings
    {
        NullValueHandling = NullValueHandling.Ignore,
    };

    private readonly string _storeJsonFilePath;
    /// <summary>
    /// The field may be null after loading a file whose content deserializes to null, so reads go
    /// through Variables.
    /// </summary>
    private Dictionary<string, string> variables;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileStoragePersistVariablesProvider"/> class.
    /// </summary>
    /// <param name="storeJsonFilePath">The store json file path.</param>
    public FileStoragePersistVariablesProvider(string storeJsonFilePath)
    {
        _storeJsonFilePath = storeJsonFilePath;
        LoadVariables();
    }
    /// <summary>
    /// Gets or sets the variables.
    /// </summary>
    /// <value>The variables.</value>
    private Dictionary<string, string> Variables
    {
        get
        {
            // Lazy creation ensures callers never see null, including after a load produced null.
            if (variables == null)
            {
                variables = new Dictionary<string, string>();
            }
            return variables;
        }
        set
        {
            variables = value;
        }
    }
    /// <summary>
    /// Loads the variables.
    /// </summary>
    private void LoadVariables()
    {
        try
        {
            if (File.Exists(_storeJsonFilePath))
            {
                using (var sr = new StreamReader(_storeJsonFilePath))
                {
                    string json = sr.ReadToEnd();
                    // A file containing only null replaces the dictionary with null, which the
                    // property getter then swaps for an empty one.
                    Variables = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                }
            }
        }
        catch (Exception ex)
        {
            // A missing or unreadable file leaves the store empty rather than failing
            // construction.
            GlobalGalviren.HandleException(ex);
        }
    }

    private bool isNeedSaveVariables = false;
    /// <summary>
    /// Saves the variables.
    /// </summary>
    public void SaveVariables()
    {
        try
        {
            // Writing happens only after a change, so repeated saves without edits do not touch
            // the file.
            if (isNeedSaveVariables)
            {
                // Debug mode writes indented JSON for readability; otherwise a single line.
                string json = JsonConvert.SerializeObject(Variables, GlobalGalviren.IsDebugMode?Formatting.Indented:Formatting.None, _options);
                File.WriteAllText(_storeJsonFilePath, json);
                // The flag is cleared only after a successful write, so a failed save is retried
                // on the next call.
                isNeedSaveVariables = false;
            }
        }
        catch (Exception ex)
        {
            GlobalGalviren.HandleException(ex);
        }
    }


    /// <summary>
    /// Gets the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="valueIfNoExist">The value if no exist.</param>
    /// <returns></returns>
    public string GetVariable(string key, string valueIfNoExist = null)
    {
        // The lock object is the dictionary itself; replacing Variables during a load would let
        // readers lock a different instance.
        lock (Variables)
        {
            return Variables.TryGetValue(key, out string value) ? value : valueIfNoExist;
        }
    }

    /// <summary>
    /// Sets the specified key.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public void SetVariable(string key, string value, bool doSave=true)
    {
        try
        {
            // The flag is set before the update, so even a failed update still marks the store
            // dirty.
            isNeedSaveVariables = true;
            global::Tools.DictionaryExtensions.AddOrUpdate(Variables, key, value, (k, v) => value);
        }
        catch { }
        // Passing doSave false lets several changes be batched before one SaveVariables call.
        if(doSave) SaveVariables();
    }

}



/// <summary>
/// Class EnumExtensions.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Gets the attribute.
    /// </summary>
    /// <typeparam name="TAttribute">The type of the t attribute.</typeparam>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public static TAttribute GetAttribute<TAttribute>(this Enum value)
        where TAttribute : Attribute
    {
        var enumType = value.GetType();
        var name = Enum.GetName(enumType, value);
        // Returns null when the member has no such attribute; GetName returns null for a value
        // with no named member, and GetField then throws.
        return enumType.GetField(name)!.GetCustomAttributes(false).OfType<TAttribute>().SingleOrDefault();
        
    }
}

/// <summary>
/// Class CultureAttribute.
/// Implements the <see cref="System.Attribute" />
/// </summary>
/// <seealso cref="System.Attribute" />
[AttributeUsage(AttributeTargets.All,
	Inherited = false, AllowMultiple = false)]
public sealed class CultureAttribute : Attribute
{
	/// <summary>
	/// The name
	/// </summary>
	readonly string name;

	/// <summary>
	/// Initializes a new instance of the <see cref="CultureAttribute"/> class.
	/// </summary>
	/// <param name="name">The name.</param>
	public CultureAttribute(string name)
	{
		this.name = name;
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name => name;
}
