/*
 * Event data naming a completed quest and its completion time as an int, both fixed at
 * construction.
 */
namespace GameEvent
{
    public class QuestCompleted
    {
        public string QuestName { get; }
        public int QuestCompletionTime { get; }

        public QuestCompleted(string questName, int questCompletionTime)
        {
            QuestName = questName;
            QuestCompletionTime = questCompletionTime;
        }
    }
}
