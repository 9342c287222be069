using Galviren.Printers;
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    /// <summary>
    /// Helper hlášení
    /// </summary>
    [ComVisible(false)]
    public class GalvirenMsg
    {
        /// <summary>
        /// This field is never read; the default button comes from the method parameter.
        /// </summary>
        private bool defaultButton = false;
        private GalvirenMsg(string caption)
        {

        }

        /// <summary>
        /// Vrátí instanci objektu
        /// </summary>
        /// <returns></returns>
        public static GalvirenMsg GetNew()
        {
            // The caption argument is ignored by the constructor; Caption always reads the product
            // name.
            return new GalvirenMsg(GlobalGalviren.ProductName);
        }

        /// <summary>
        /// Caption
        /// </summary>
        public string Caption { get { return GlobalGalviren.ProductName; } set { } }
        /// <summary>
        /// Zpráva pro volající
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool ShowQuestionBox(string message)
        {
            return this.ShowQuestionBox(message, false);
        }

        /// <summary>
        /// Zpráva pro volající
        /// </summary>
        /// <param name="message"></param>
        /// <param name="defaultButton"></param>
        /// <returns></returns>
        public bool ShowQuestionBox(string message, bool defaultButton)
        {
            GalvirenGlobalEvents.ShowMsgUserArgs args = new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Question);
            // The handler may overwrite RetVal; the default button is seeded as 1 (yes) or 0 (no).
            args.RetVal = defaultButton ? 1 : 0;
            // This raises the event synchronously, so RetVal is read only after all handlers have
            // run.
            GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, args);
            // Any positive answer counts as yes; with no handler, the seeded default is returned.
            return args.RetVal > 0;
        }
        /// <summary>
        /// Zpráva pro volající
        /// </summary>
        /// <param name="message"></param>
        public void ShowInfoBox(string message)
        {
            GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Information));
        }

        /// <summary>
        /// Zpráva pro volající
        /// </summary>
        /// <param name="message"></param>
        public void ShowWarningBox(string message)
        {
            GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Warning));
        }

        /// <summary>
        /// Zpráva pro volající
        /// </summary>
        /// <param name="message"></param>
        public void ShowErrorBox(string message)
        {
            GlobalGalviren.GalvirenEvents.OnShowMsgUser(this, new GalvirenGlobalEvents.ShowMsgUserArgs(message, GalvirenGlobalEvents.MsgUserBoxType.Error));
        }

    }
}
