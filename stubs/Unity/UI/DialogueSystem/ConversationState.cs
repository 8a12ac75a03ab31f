// Stand-in for PixelCrushers.DialogueSystem.ConversationState: the current line and what can follow it.
namespace PixelCrushers.DialogueSystem
{
    public class ConversationState
    {
        public ConversationState(Subtitle subtitle, Response[] npcResponses, Response[] pcResponses)
        {
            this.subtitle = subtitle;
            this.npcResponses = npcResponses ?? new Response[0];
            this.pcResponses = pcResponses ?? new Response[0];
        }

        public Subtitle subtitle { get; }

        public Response[] npcResponses { get; }

        public Response[] pcResponses { get; }

        public bool hasNPCResponse => npcResponses.Length > 0;

        public bool hasPCResponses => pcResponses.Length > 0;

        public bool hasAnyResponses => hasNPCResponse || hasPCResponses;

        public Response firstNPCResponse => hasNPCResponse ? npcResponses[0] : null;
    }
}
