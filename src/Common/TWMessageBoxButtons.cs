namespace jalvoLor.Common
{
    /// <summary>
    /// The buttons a prompt offers; the host's dialog shows them and answers with a TWDialogResult.
    /// </summary>
    public enum TWMessageBoxButtons
    {
        YesNo
    }
}
