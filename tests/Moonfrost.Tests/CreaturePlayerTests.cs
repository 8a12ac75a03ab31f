/*
 * Plays the Farm map end to end through the helpers inherited from PlaySession. Press drives
 * debug-sheet buttons, Point and Click aim and click, and RunUntil pumps frames until a condition
 * holds. Each test opens a fresh session in the constructor and acts only through input actions
 * and UI objects. It then waits on visible scene state: the villager's call-to-action bubble,
 * positions of the pet and rabbit, and the saved profile.
 */
using System.Linq;
using Moonfrost.Character;
using Moonfrost.Creatures;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using Object = UnityEngine.Object;

namespace Moonfrost.Tests
{
    /// <summary>The Farm map's inhabitants, reached as the player reaches them: boot, play offline, pick a character.</summary>
    [Collection("ServiceLocator")]
    public sealed class CreaturePlayerTests : PlaySession
    {
        public CreaturePlayerTests()
        {
            StartSession();
        }

        /// <summary>
        /// EnableLogging is static and outlives the session, so it is switched back off after the
        /// dialogue test turns it on.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            MoonfrostDialogueUI.EnableLogging = false;
        }

        [Fact]
        public void InteractingWithTheVillagerTalksThroughItsConversationsAndRecordsThemSeen()
        {
            Press("Dialogue", null);
            // Logging is turned on through the same debug-sheet page a player would use. The
            // assertion checks that the button really set the static flag.
            Press("Debug Logging", "on");
            Assert.True(MoonfrostDialogueUI.EnableLogging);
            UnityDebugSheet.Runtime.Core.Scripts.DebugSheet.Instance.PopPage(false);

            NPC villager = Object.FindObjectOfType<NPC>();
            // The active state of this child is the test's only sign that the villager has a
            // conversation available.
            GameObject bubble = villager.transform.Find("CallToAction/Available").gameObject;
            Assert.True(bubble.activeSelf);
            int talks = 0;
            // Counts each published NPCDialogueEventArgs, so the count after one Talk shows how
            // many reports one conversation makes.
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.NPCDialogueEventArgs>(_ => talks++);
            // Points at the villager so that the Interact press in Talk targets it.
            Point(villager.transform.position);
            Talk(villager, "Good morning! The frost came early this year.");
            Assert.Equal(1, talks); // one conversation, one report
            PlayerProfile profile = ServiceLocator.Active.Get<PlayerProfile>();
            Assert.True(profile.DialogueTimestamps.HasSeenDialogue("Villager_Greeting"));
            Assert.False(profile.DialogueTimestamps.HasSeenDialogue("Villager_Favour"));

            // Greeting seen: the SeenDialogueConditions pick the favour (a reply is chosen), then the lower module's daily chat.
            Talk(villager, "Could you bring me some wood for the stove?");
            Assert.True(profile.DialogueTimestamps.HasSeenDialogue("Villager_Favour"));
            Assert.True(bubble.activeSelf);
            Talk(villager, "The crops love this weather.");
            // After the daily chat nothing is left to say, so the bubble has to hide on its own.
            RunUntil(() => !bubble.activeSelf, 120);

            // The chat resets at 6 PM: the bubble comes back.
            Press("World Time", null);
            Press("Advance to 1800", null);
            // Once the 1800 jump brings the daily chat back, the bubble must reappear.
            RunUntil(() => bubble.activeSelf);
        }

        /// <summary>
        /// Waits until any earlier interaction and its dialogue view are gone, so that Interact
        /// opens a new conversation. It then waits for `firstLine` to appear as a subtitle to
        /// confirm which conversation was picked. After that it clicks up to 12 times, taking
        /// Response1 whenever it is visible and Continue otherwise. The final assertion fails if 12
        /// clicks do not close the view.
        /// </summary>
        private static void Talk(ICreature villager, string firstLine)
        {
            RunUntil(() => !villager.IsInInteraction() && Object.FindObjectOfType<MoonfrostDialogueUI>() == null);
            Assert.True(InputAction.Find("Player/Interact").Perform());
            RunUntil(() => Object.FindObjectsOfType<MoonfrostDialogueUI>().Any(u => u.CurrentSubtitle?.text == firstLine));
            for (int i = 0; i < 12 && Object.FindObjectOfType<MoonfrostDialogueUI>() != null; i++)
            {
                // `== true` turns a missing Response1 (a null from ?.) into false, so Continue is
                // clicked instead.
                bool reply = GameObject.Find("DialogueView(Clone)").transform.Find("Panel/Responses/Response1")?.gameObject.activeInHierarchy == true;
                Click(reply ? "DialogueView(Clone)/Panel/Responses/Response1" : "DialogueView(Clone)/Panel/ContinueButton");
            }
            Assert.Null(Object.FindObjectOfType<MoonfrostDialogueUI>());
        }

        [Fact]
        public void TheOwnedPetSpawnsByTheCharacterWandersComesToTheWhistleAndIsSaved()
        {
            DomesticAnimalService animals = ServiceLocator.Active.Get<DomesticAnimalService>();
            Assert.Equal("Dog", animals.AnimalInventoryProvider.ActivePet.Definition.Name);
            Pet pet = animals.ActivePet;
            Transform character = ServiceLocator.Active.Get<CharacterMaster>().CharacterGameObject.transform;
            Vector3 start = pet.transform.position;
            // The pet moves more than 0.5 units from its spawn point with no input, which shows
            // that it wanders.
            RunUntil(() => Vector3.Distance(start, pet.transform.position) > 0.5f);

            // Walk away, take the whistle (hotbar slot 8) and use it on the ground by the character: the dog comes.
            InputAction move = InputAction.Find("Player/Move");
            // Move is held for 60 frames and then released. After that the test waits for the pet
            // to be left more than 4 units behind, so its later approach shows it answering the
            // whistle.
            Assert.True(move.Press(new Vector2(1f, 1f)));
            EngineLoop.Frames(60);
            move.Release();
            RunUntil(() => Vector3.Distance(character.position, pet.transform.position) > 4f);
            Assert.True(InputAction.Find("Player/Hotbar8").Perform());
            Point(character.position);
            Assert.True(InputAction.Find("Player/Use").Perform());
            // The pet must come within 3 units of the character. RunUntil's second argument allows
            // a longer wait than the default.
            RunUntil(() => Vector3.Distance(character.position, pet.transform.position) < 3f, 150);

            // Checks the serialized profile text, which shows the active pet is written into the
            // save.
            Assert.Contains("\"ActivePet\":{\"Definition\":\"Dog\"}", ServiceLocator.Active.Get<PlayerProfile>().SerializeJSON());
        }

        [Fact]
        public void TheRabbitWaitsThenHopsToAFreeTile()
        {
            // Its module waits (WaitingAttempt), then moves it to a random free tile (MoveToRandomTile); build mode hiding it: BuildModePlayerTests.
            Creature rabbit = Object.FindObjectsOfType<Creature>().Single(x => x.GetType() == typeof(Creature));
            Vector3 start = rabbit.transform.position;
            RunUntil(() => Vector3.Distance(start, rabbit.transform.position) > 0.5f, 600);
        }
    }
}
