/*
 * Names which of the journal's two lists, quests or objectives, has focus.
 */
namespace Wytchwood
{
    public enum JournalFocus
    {
        QuestList,
        ObjectiveList
    }
}
