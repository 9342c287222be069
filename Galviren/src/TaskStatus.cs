namespace Galviren;

/// <summary>
/// Enumerácia na sledovanie stavu úloh.
/// </summary>
public enum TaskStatus
{
    /// <summary>
    /// Úloha prebieha.
    /// </summary>
    Running = 0,

    /// <summary>
    /// Úloha je dokončená.
    /// </summary>
    Done = 1,

    /// <summary>
    /// Úloha sa nepodarila.
    /// </summary>
    Error = 9
}
