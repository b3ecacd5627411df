namespace PridaRo
{
    public sealed partial class MainWindow
    {
        /// <summary>
        /// The ways a backup file can be opened.
        /// </summary>
        private enum BackupOpenAction
        {
            /// <summary>
            /// Zero is the default, so an unset value means no action.
            /// </summary>
            Cancel = 0,
            Archive = 1,
            Mailbox = 2,
        }
    }
}
