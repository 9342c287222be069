namespace Galviren.Core;

/// <summary>
/// Interface pre správu sessions.
/// </summary>
public interface ISessionsProvider
{
    /// <summary>
    /// Vráti objekt aktuálnej session.
    /// </summary>
    /// <param name="sessionId">Identifikátor sessions.</param>
    Session GetSession(string sessionId);
    
    /// <summary>
    /// Vytvorí novú session.
    /// </summary>
    /// <param name="sessionId">Identifikátor sessions.</param>
    Session StartSession(string sessionId);
    
    /// <summary>
    /// Odstráni existujúcu session.
    /// </summary>
    /// <param name="sessionId">Identifikátor sessions.</param>
    void RemoveSession(string sessionId);
    
    /// <summary>
    /// Vráti ID aplikácie.
    /// </summary>
    /// <returns>Identifikátor aplikácie priradený k session.</returns>
    string GetSessionId();
    
    /// <summary>
    /// Nastaví ID aplikácie.
    /// </summary>
    /// <param name="sessionID">Identifikátor aplikácie priradený k session.</param>
    void SetSessionId(string sessionID);
}
