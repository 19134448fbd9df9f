/*
 * Kinds of console messages and lifetime presets, plus the queued message carrying its text,
 * lifetime and kind.
 */
namespace Wytchwood
{
    public enum ConsoleMessageType
    {
        Default,
        LearnedRecipe,
        LearnedSpecialRecipe
    }

    public enum ConsoleMessageTime
    {
        Default,
        Short,
        Long,
        Infinite
    }

    // A GameConsole message waiting for the one on screen to finish.
    public class ConsoleMessage
    {
        public string Message;
        public float Lifetime;
        public ConsoleMessageType MessageType;

        public ConsoleMessage(string message, float lifetime, ConsoleMessageType messageType)
        {
            Message = message;
            Lifetime = lifetime;
            MessageType = messageType;
        }
    }
}
