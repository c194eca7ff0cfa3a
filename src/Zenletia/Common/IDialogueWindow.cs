namespace Zenletia.Common
{
    /// <summary>
    /// A confirm/cancel dialogue layer (DialogueWindowBase).
    /// </summary>
    public interface IDialogueWindow
    {
    }
}
