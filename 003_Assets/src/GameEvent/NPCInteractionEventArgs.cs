/*
 * Event data naming an NPC by a string only, fixed at construction.
 */
namespace GameEvent
{
    public class NPCInteractionEventArgs
    {
        public string NpcName { get; }

        public NPCInteractionEventArgs(string npcName)
        {
            NpcName = npcName;
        }
    }
}
