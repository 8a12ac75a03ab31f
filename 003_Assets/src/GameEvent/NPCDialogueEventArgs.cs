/*
 * Event data carrying the NPC instance a dialogue concerns, fixed at construction.
 */
using Moonfrost;

namespace GameEvent
{
    public class NPCDialogueEventArgs
    {
        public NPC NPC { get; }

        public NPCDialogueEventArgs(NPC npc)
        {
            NPC = npc;
        }
    }
}
