/*
 * Tests dialogue through DialogueManagerService with only the services it needs: coroutines,
 * EventBus, input and UI. OpenView pumps frames until a dialogue view exists and a conversation is
 * active. Press invokes a visible button's onClick and runs one frame. One test checks that
 * starting a conversation over another ends the first and calls its callback. Another opens the
 * dialogue debug screen. A third round-trips DialogueData through JSON without any services.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Dialogue;
using Moonfrost.Input;
using Moonfrost.Services;
using Moonfrost.UI;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class DialogueTests : IDisposable
    {
        /// <summary>
        /// The test keeps the instance it registers, so StartConversation is called on the service
        /// the UI works with.
        /// </summary>
        private readonly DialogueManagerService _dialogue = new DialogueManagerService();
        private readonly List<GameEvent.DialogueLineEventArgs> _lines = new List<GameEvent.DialogueLineEventArgs>();

        public DialogueTests()
        {
            // BootSetup.SetupServices' order, the services the dialogue needs.
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            EngineLoop.Run(ServiceLocator.Active.Register(new EventBus()));
            EngineLoop.Run(ServiceLocator.Active.Register(new InputManager()));
            EngineLoop.Run(ServiceLocator.Active.Register(new UIManager()));
            EngineLoop.Run(ServiceLocator.Active.Register(_dialogue));
            ServiceLocator.Active.Get<EventBus>().Subscribe<GameEvent.DialogueLineEventArgs>(_lines.Add);
        }

        public void Dispose()
        {
            ServiceLocator.Active.DestroyAll();
            PlayerLoopRunner.DestroyAll();
            EngineLoop.Frames(1);
        }

        /// <summary>
        /// Gives up after 100 frames, and the return value is then null, so callers fail on the
        /// next use of the view.
        /// </summary>
        private static MoonfrostDialogueUI OpenView()
        {
            // The screen loads over several frames; its conversation starts once it is initialized.
            for (int i = 0; i < 100 && (UnityEngine.Object.FindObjectOfType<MoonfrostDialogueUI>() == null || !DialogueManager.isConversationActive); i++)
            {
                EngineLoop.Frames(1);
            }
            return UnityEngine.Object.FindObjectOfType<MoonfrostDialogueUI>();
        }

        /// <summary>
        /// Asserting that the button is visible first keeps a hidden button from being clicked
        /// through onClick.Invoke, which would not check visibility.
        /// </summary>
        private static void Press(Button button)
        {
            Assert.True(button.gameObject.activeInHierarchy);
            button.onClick.Invoke();
            EngineLoop.Frames(1);
        }

        [Fact]
        public void AConversationStartedWhileAnotherIsOpenEndsThatOneAndCallsItsOwnCallerBackAtItsEnd()
        {
            int greetingEnded = 0, favourEnded = 0;
            _dialogue.StartConversation("Greeting", () => greetingEnded++);
            OpenView();

            // Starting Favour ends Greeting at once, so Greeting's callback has already run by the
            // next line.
            _dialogue.StartConversation("Favour", () => favourEnded++);
            Assert.Equal(1, greetingEnded);
            EngineLoop.Frames(1);
            MoonfrostDialogueUI ui = OpenView();
            Assert.Equal("Could you bring me some wood for the stove?", ui.CurrentSubtitle.text);

            // Two Continue clicks, the first reply, then two more Continue clicks still leave
            // Favour open. The next two clicks end it and fire its callback exactly once.
            // Greeting's callback does not run again.
            Press(ui.continueButton);
            Press(ui.continueButton);
            Press(ui.buttons[0]);
            Press(ui.continueButton);
            Press(ui.continueButton);
            Assert.Equal(0, favourEnded);
            Press(ui.continueButton);
            Press(ui.continueButton);
            Assert.Equal(1, favourEnded);
            Assert.Equal(1, greetingEnded);
        }

        [Fact]
        public void TheDialogueDebugViewStartsItsConversationByName()
        {
            // WaitForCompletion loads the screen definition synchronously before UIManager shows
            // it.
            var screen = Addressables.LoadAssetAsync<UIScreenDefinition>("Moonfrost/Dialogue/DialogueDebugScreen").WaitForCompletion();
            ServiceLocator.Active.Get<UIManager>().LoadScreen(screen);
            for (int i = 0; i < 100 && UnityEngine.Object.FindObjectOfType<DialogueDebugComponent>() == null; i++)
            {
                EngineLoop.Frames(1);
            }

            // The debug component's button starts the conversation. The test then checks that
            // Favour started at entry id 1.
            Press(UnityEngine.Object.FindObjectOfType<DialogueDebugComponent>().GetComponent<Button>());
            MoonfrostDialogueUI ui = OpenView();
            Assert.Equal("Favour", DialogueManager.instance.lastConversationStarted);
            Assert.Equal(1, ui.CurrentSubtitle.dialogueEntry.id);
        }

        [Fact]
        public void SeenDialogueIsKeptWithItsTimeAndComesBackFromTheSave()
        {
            // A null argument gives an empty record, which the test fills itself.
            var seen = new DialogueData(null);
            var day2 = new GameTimestamp { Day = 2, Seconds = 3600f };
            seen.RecordDialogue("Villager_Greeting", day2);

            var loaded = new DialogueData(seen.SerializeJSON());
            Assert.True(loaded.HasSeenDialogue("Villager_Greeting"));
            Assert.False(loaded.HasSeenDialogue("Villager_Favour"));
            // The timestamps are compared through ToString, so the text form has to survive the
            // JSON round trip.
            Assert.Equal(day2.ToString(), loaded.GetTimestampForDialogue("Villager_Greeting").ToString());
            // Day 3 counts as expired for a line seen on day 2, but day 1, which is before the
            // recording, does not.
            Assert.True(loaded.IsDialogueExpired("Villager_Greeting", new GameTimestamp { Day = 3 }));
            Assert.False(loaded.IsDialogueExpired("Villager_Greeting", new GameTimestamp { Day = 1 }));

            loaded.ClearDialogue("Villager_Greeting");
            // The clear is checked after a second JSON round trip, so it has to last through
            // saving.
            Assert.False(new DialogueData(loaded.SerializeJSON()).HasSeenDialogue("Villager_Greeting"));
        }
    }
}
