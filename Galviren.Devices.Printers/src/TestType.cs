namespace Galviren.Devices.Printers
{
    /// <summary>
    /// How far CashPrinter.TestDevice goes: Offline checks only the settings after the first
    /// full test, Online always asks the printer for its state (situation 1).
    /// </summary>
    public enum TestType
    {
        Offline = 0,
        Online = 1
    }
}
