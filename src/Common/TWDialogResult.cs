/*
 * Lists the outcomes a prompt can report; ShowPromptEventHandler returns one of these values.
 */
namespace jalvoLor.Common
{
    public enum TWDialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }
}
