namespace Tools.Windows.Forms
{
    /// <summary>
    /// Progress of a long device operation (PLU/DPT/VAT transfers). It shows no window (the program runs
    /// headless as well); it keeps the values, and a caller may ask the running operation to stop.
    /// </summary>
    public class Progress
    {
        public static ProgressForm ProgressForm { get; } = new ProgressForm();

        public void StartProgress()
        {
            ProgressForm.RequestToClose = false;
            ProgressForm.Visible = true;
        }

        public void StopProgress() => ProgressForm.Visible = false;

        /// <summary>
        /// Throws when RequestToClose was set while the operation ran.
        /// </summary>
        public static void CheckReguestToCloseAndThrowException()
        {
            if (ProgressForm.RequestToClose)
                throw new MessageException("Operácia bola prerušená.");
        }
    }

    public class ProgressForm
    {
        public string ProgressText { get; set; }
        public int ProgressMaximum { get; set; }
        public int ProgressValue { get; set; }
        public bool Visible { get; set; }
        public bool RequestToClose { get; set; }

        public void ProgressSet(int maximum, string text)
        {
            ProgressMaximum = maximum;
            ProgressText = text;
        }
    }
}
