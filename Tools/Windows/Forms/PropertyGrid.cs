namespace Tools.Windows.Forms
{
    /// <summary>
    /// The settings grid of the configuration pages (the WinForms property grid).
    /// </summary>
    public class PropertyGrid : System.Windows.Forms.PropertyGrid
    {
    }
}
