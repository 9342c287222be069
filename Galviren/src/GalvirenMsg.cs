/*
 * Raises the global show-message event with a text and a box kind for whatever handles that event
 * to present; only the question form reads an answer back from the event arguments.
 */
using Galviren;


namespace Galviren;

/// <summary>
/// Class GalvirenMsg.
/// </summary>
public class GalvirenMsg
{
    private GalvirenMsg(string caption)
    {
    }
    public static GalvirenMsg GetNew()
    {
        return new GalvirenMsg(GlobalGalviren.ProductName);
    }

    /// <summary>
    /// Always reads the current product name; assigning a value has no effect.
    /// </summary>
    public string Caption {
        get{
            return GlobalGalviren.ProductName;
        }
        set
        {
        }
    }

    bool defaultButton;



    public bool ShowQuestionBox(string message)
    {
        return ShowQuestionBox(message, false);
    }
    public bool ShowQuestionBox(string message, bool defaultButton)
    {
        var e = new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Question);
        // RetVal is preset from defaultButton and handlers may overwrite it; any positive value
        // counts as yes, so if no handler changes it, passing true gives 1 and the method returns
        // true.
        e.RetVal=defaultButton?1:0;
        GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, e);
        return e.RetVal > 0;
    }

    public void ShowInfoBox(string message)
    {
        GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Information));
    }


    public void ShowWarningBox(string message)
    {
        GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Warning));
    }

    public void ShowErrorBox(string message)
    {
        GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Error));
    }


}
