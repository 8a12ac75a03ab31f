using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Tags;
using PixelCrushers.DialogueSystem;

namespace Moonfrost
{
    public static class GameEvent
    {
        public class PhaseChangedEventArgs
        {
            public bool IsGameplay { get; }

            public PhaseChangedEventArgs(bool isGameplay)
            {
                IsGameplay = isGameplay;
            }
        }

        public class PlantPlantedEventArgs
        {
            public Plant Plant { get; }

            public PlantPlantedEventArgs(Plant plant)
            {
                Plant = plant;
            }
        }

        public class ItemPickedUpEventArgs
        {
            public ClientItemAccessor Item { get; }
            public int Quantity { get; }

            public ItemPickedUpEventArgs(ClientItemAccessor item, int quantity)
            {
                Item = item;
                Quantity = quantity;
            }
        }

        public class ItemCraftedEventArgs
        {
            public ClientItemAccessor Item { get; }
            public int Quantity { get; }

            public ItemCraftedEventArgs(ClientItemAccessor item, int quantity)
            {
                Item = item;
                Quantity = quantity;
            }
        }

        public class ItemSoldEventArgs
        {
            public ClientItemAccessor Item { get; }
            public int Quantity { get; }
            public int Price { get; }

            public ItemSoldEventArgs(ClientItemAccessor item, int quantity, int price)
            {
                Item = item;
                Quantity = quantity;
                Price = price;
            }
        }

        public class ItemUsedEventArgs
        {
            public BaseItem Instance { get; }
            public ClientItemAccessor Item => Instance.Definition;
            public bool Result { get; }

            public ItemUsedEventArgs(BaseItem instance, bool result)
            {
                Instance = instance;
                Result = result;
            }
        }

        public class ItemDestroyedEventArgs
        {
            public DamageDealer DamageDealer { get; }
            public BaseItem Instance { get; }
            public ClientItemAccessor Item => Instance.Definition;

            public ItemDestroyedEventArgs(DamageDealer damageDealer, BaseItem instance)
            {
                DamageDealer = damageDealer;
                Instance = instance;
            }
        }

        public class TagAppliedByToolEventArgs
        {
            public BaseItem Instance { get; }
            public ClientItemAccessor Item => Instance.Definition;
            public PhysicalStateTag Tag { get; }
            public ITagContainer Recipient { get; }

            public TagAppliedByToolEventArgs(BaseItem instance, PhysicalStateTag tag, ITagContainer recipient)
            {
                Instance = instance;
                Tag = tag;
                Recipient = recipient;
            }
        }

        public class ItemPlacedEventArgs
        {
            public StaticItem Instance { get; }
            public ClientItemAccessor Item => Instance.Definition;

            public ItemPlacedEventArgs(StaticItem instance)
            {
                Instance = instance;
            }
        }

        public class ItemRemovedEventArgs
        {
            public StaticItem Instance { get; }
            public ClientItemAccessor Item => Instance.Definition;

            public ItemRemovedEventArgs(StaticItem instance)
            {
                Instance = instance;
            }
        }

        public class NPCInteractionEventArgs
        {
            public string NpcName { get; }

            public NPCInteractionEventArgs(string npcName)
            {
                NpcName = npcName;
            }
        }

        public class NPCDialogueEventArgs
        {
            public NPC NPC { get; }

            public NPCDialogueEventArgs(NPC npc)
            {
                NPC = npc;
            }
        }

        public class DialogueLineEventArgs
        {
            public string DialogueLineTitle { get; }
            public int ActorId { get; }
            public int ConversantId { get; }
            public int DialogueEntryId { get; }

            public DialogueLineEventArgs(Subtitle subtitle)
            {
                DialogueEntry entry = subtitle.dialogueEntry;
                DialogueLineTitle = entry.Title;
                ActorId = entry.ActorID;
                ConversantId = entry.ConversantID;
                DialogueEntryId = entry.id;
            }
        }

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

        public class BuildModeOpened
        {
        }

        public class BuildModeClosed
        {
            public double TimeSpentInBuildMode { get; }

            public BuildModeClosed(double timeSpentInBuildMode)
            {
                TimeSpentInBuildMode = timeSpentInBuildMode;
            }
        }

        public class BuildModeConfirmedEventArgs
        {
            public int WallsPlaced { get; }
            public int WallsRemoved { get; }
            public int FloorsPlaced { get; }
            public int FloorsRemoved { get; }

            public BuildModeConfirmedEventArgs(int wallsPlaced, int wallsRemoved, int floorsPlaced, int floorsRemoved)
            {
                WallsPlaced = wallsPlaced;
                WallsRemoved = wallsRemoved;
                FloorsPlaced = floorsPlaced;
                FloorsRemoved = floorsRemoved;
            }
        }

        public class BuildModeWallsPlacedEventArgs
        {
            public int WallsPlaced { get; }

            public BuildModeWallsPlacedEventArgs(int wallsPlaced)
            {
                WallsPlaced = wallsPlaced;
            }
        }
    }
}
