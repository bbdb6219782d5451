namespace RbmCommon.UI.ViewModels
{
    /// <summary>
    /// State shared between the thread doing the work, which writes it, and the thread of the
    /// ProgressForm, which reads it and sets CancelRequested. The fields are volatile so that each
    /// thread sees the other's writes.
    /// </summary>
    public class ProgressFormData
    {
        private volatile int progressMax = 100;
        private volatile int progressStep;
        private volatile string progressText;
        private volatile bool cancelRequested;
        private volatile bool closeOnMax = true;
        private volatile bool isIndeterminate;
        private volatile bool isCancelEnabled = true;

        public int ProgressMax
        {
            get { return progressMax; }
            set { progressMax = value; }
        }

        public int ProgressStep
        {
            get { return progressStep; }
            set { progressStep = value; }
        }

        public string ProgressText
        {
            get { return progressText; }
            set { progressText = value; }
        }

        /// <summary>
        /// Set by the form's Cancel button; set by the work to close the form.
        /// </summary>
        public bool CancelRequested
        {
            get { return cancelRequested; }
            set { cancelRequested = value; }
        }

        /// <summary>
        /// When true (the default), the form closes itself once ProgressStep reaches ProgressMax.
        /// </summary>
        public bool CloseOnMax
        {
            get { return closeOnMax; }
            set { closeOnMax = value; }
        }

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set { isIndeterminate = value; }
        }

        public bool IsCancelEnabled
        {
            get { return isCancelEnabled; }
            set { isCancelEnabled = value; }
        }

        public void ResetSteps()
        {
            progressStep = 0;
        }
    }
}
