/*
 * Tracks the player's progress through a goal track and hands out each goal's unlocks.
 * Initialization takes the player profile and waits for the game to enter a gameplay phase. It
 * then loads the track asset, unfolds it with item and tag loaders, and subscribes only to the
 * game event that matches the current goal's type. Each handler checks the event against the goal
 * and passes a count to SubmitProgress. Once progress reaches the goal's quantity, SubmitProgress
 * publishes a completion event, advances the step, records the unlocks and opens a reward popup,
 * and one frame later it subscribes for the next goal. OnGoalUpdated fires after each load and
 * each submission.
 */
using System;
using Cysharp.Threading.Tasks;
using Moonfrost.Crafting.Data.Objects;
using Moonfrost.Data.DataLoading;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.PlayerData;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using Moonfrost.Tags;
using Moonfrost.Tags.Data;
using Moonfrost.UI;
using Moonfrost.WorldMap;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine;
using Object = UnityEngine.Object;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.PlayerData.Goals
{
    public class GoalService : IGameService
    {
        public event System.Action OnGoalUpdated = () => { };
        public GoalProgression GoalProgression => _playerProfile.GoalProgression;
        /// <summary>
        /// Returns null once TrackStep is past the last index; for example, with 5 goals and
        /// TrackStep 5 it returns null. The handlers take null to mean the track is finished. The
        /// track must already be loaded, because _goalTrack is only set on entry to gameplay.
        /// </summary>
        public PlayerGoal Goal {
            get {
                if (_goalTrack.Goals.Count <= GoalProgression.TrackStep)
                    return null;
            
                return _goalTrack.Goals[GoalProgression.TrackStep];
            }
        }
        public int CurrentStepProgress => GoalProgression.StepProgress;
        public int TotalSteps => _goalTrack.Goals.Count;
        string IGameService.Name => "Goal Tracking Service";
    
        void IGameService.Initialize(Action<bool> callback)
        {
            _playerProfile = ServiceLocator.Active.Get<PlayerProfile>();

            ServiceLocator.Active.Get<EventBus>()
                .Subscribe<GameEvent.PhaseChangedEventArgs>(OnGameplayEntered);

            callback(true);
        }

        /// <summary>
        /// Non-gameplay phases are ignored, and each entry into gameplay loads the configuration
        /// again with a new loader.
        /// </summary>
        private void OnGameplayEntered(GameEvent.PhaseChangedEventArgs args)
        {
            if (!args.IsGameplay)
                return;
            LoadGoalConfiguration().Forget();
        }

        void IGameService.Destroy()
        {
            // The null check covers a service that is destroyed before any gameplay phase created
            // a loader.
            _goalTrackConfigLoader?.Release(_goalTrack);
        }
    
        async UniTask LoadGoalConfiguration()
        {
            _goalTrackConfigLoader = new SimpleConfigSODataLoader<PlayerGoalTrack>();
            _goalTrack = _goalTrackConfigLoader.Get(_playerProfile.GoalProgression.CurrentTrack);
        
            var itemLoader = ServiceLocator.Active.Get<ItemDataService>();
            var tagLoader = new TagSODataLoader("Moonfrost/Moonfrost.Tag/", "{0}_Tag", "Tag");
            // The subscriptions and the update event wait until the unfold has finished, so
            // handlers only run against an unfolded track.
            await _goalTrack.Unfold(itemLoader, tagLoader);
        
            UpdateSubscriptions(Goal);
            OnGoalUpdated();
        }

        private void LoadRewardPopup(PlayerGoal step) {
            if (step.Rewards.IsEmpty)
                return;

            var uiManager = ServiceLocator.Active.Get<UIManager>();
            var gameplayServices = ServiceLocator.Active.Get<GameplayServiceManager>();

            // Compares the step with the track's final entry by reference to choose the reward
            // screen shown for the last goal.
            bool isLastGoal = _goalTrack.Goals[_goalTrack.Goals.Count - 1] == step;
            var def = gameplayServices.GameplayConfig.GetRewardScreen(isLastGoal);
        
            // The completed step is captured in the lambda, so the popup shows that step even
            // after the progression has moved on.
            uiManager.LoadScreen(def).OnLoaded += (loader) => { OnRewardPopupLoaded(loader, step); };
        }

        private void OnRewardPopupLoaded(UIScreenLoader screenLoader, PlayerGoal step) {
            // If the loaded view is not a GoalAchievedPopup, no setup is done.
            if (screenLoader.ScreenView is GoalAchievedPopup popup) {
                var itemDataService = ServiceLocator.Active.Get<ItemDataService>();
                popup.Setup(step, itemDataService).Forget();
            }
        }
    
        /// <summary>
        /// Every handler is unsubscribed first, so that afterwards at most one is subscribed,
        /// chosen by the goal's type. A null goal leaves none. Water and Till share the tag-applied
        /// handler, and Build and Demolish share the build-confirmed handler.
        /// </summary>
        private void UpdateSubscriptions(PlayerGoal goal) {
            var eventBus = ServiceLocator.Active.Get<EventBus>();

            eventBus.Unsubscribe<GameEvent.ItemPickedUpEventArgs>(OnItemPickedUp);
            eventBus.Unsubscribe<GameEvent.ItemCraftedEventArgs>(OnItemCrafted);
            eventBus.Unsubscribe<GameEvent.PlantPlantedEventArgs>(OnPlantPlanted);
            eventBus.Unsubscribe<GameEvent.ItemUsedEventArgs>(OnItemUsed);
            eventBus.Unsubscribe<GameEvent.ItemDestroyedEventArgs>(OnItemDestroyed);
            eventBus.Unsubscribe<GameEvent.TagAppliedByToolEventArgs>(OnTagAppliedByTool);
            eventBus.Unsubscribe<GameEvent.NPCDialogueEventArgs>(OnConversationFinished);
            eventBus.Unsubscribe<GameEvent.ItemSoldEventArgs>(OnItemSold);
            eventBus.Unsubscribe<GameEvent.ItemPlacedEventArgs>(OnItemPlacedInBuildMode);
            eventBus.Unsubscribe<GameEvent.ItemRemovedEventArgs>(OnItemRemovedInBuildMode);
            eventBus.Unsubscribe<GameEvent.BuildModeConfirmedEventArgs>(OnBuildModeConfirmed);

            if (goal == null)
                return;
        
            switch(goal.Type) {
                case GoalType.Collect:
                    eventBus.Subscribe<GameEvent.ItemPickedUpEventArgs>(OnItemPickedUp);
                    break;
                case GoalType.Craft:
                    eventBus.Subscribe<GameEvent.ItemCraftedEventArgs>(OnItemCrafted);
                    break;
                case GoalType.Plant:
                    eventBus.Subscribe<GameEvent.PlantPlantedEventArgs>(OnPlantPlanted);
                    break;
                case GoalType.Use:
                    eventBus.Subscribe<GameEvent.ItemUsedEventArgs>(OnItemUsed);
                    break;
                case GoalType.Destroy:
                    eventBus.Subscribe<GameEvent.ItemDestroyedEventArgs>(OnItemDestroyed);
                    break;
                case GoalType.Water:
                case GoalType.Till:
                    eventBus.Subscribe<GameEvent.TagAppliedByToolEventArgs>(OnTagAppliedByTool);
                    break;
                case GoalType.Converse:
                    eventBus.Subscribe<GameEvent.NPCDialogueEventArgs>(OnConversationFinished);
                    break;
                case GoalType.Sell:
                    eventBus.Subscribe<GameEvent.ItemSoldEventArgs>(OnItemSold);
                    break;
                case GoalType.PlaceItem:
                    eventBus.Subscribe<GameEvent.ItemPlacedEventArgs>(OnItemPlacedInBuildMode);
                    break;
                case GoalType.RemoveItem:
                    eventBus.Subscribe<GameEvent.ItemRemovedEventArgs>(OnItemRemovedInBuildMode);
                    break;
                case GoalType.Build:
                case GoalType.Demolish:
                    eventBus.Subscribe<GameEvent.BuildModeConfirmedEventArgs>(OnBuildModeConfirmed);
                    break;
            }
        }

        /// <summary>
        /// As async void, this returns to the caller at the first await. When the goal is not
        /// completed, OnGoalUpdated fires at once; when it is completed, the event fires only after
        /// the next frame.
        /// </summary>
        private async void SubmitProgress(GoalProgression goalProgression, int progress) {
            var goal = Goal;
        
            // Adds and compares in one step; for example, quantity 5, progress 3 and +4 give 7,
            // which completes the goal. The extra 2 is lost when AdvanceToNextStep sets progress
            // to zero.
            if ((goalProgression.StepProgress += progress) >= goal.Quantity) {
                // The localization key of the goal's name identifies the completed quest in the
                // published event.
                var entry = LocalizationSettings.StringDatabase.GetTableEntry(goal.Name.TableReference, goal.Name.TableEntryReference);
                var key = entry.Entry.SharedEntry.Key;
            
                ServiceLocator.Active.Get<EventBus>().Publish(
                    new GameEvent.QuestCompleted(key, goalProgression.SpentSeconds));

                // The local goal still refers to the completed step, so the unlocks and the popup
                // use that step rather than the new Goal.
                goalProgression.AdvanceToNextStep();
                _playerProfile.UnlockingData.AddUnlockedBy(goal);

                LoadRewardPopup(goal);

                // Until this frame passes, the previous goal's handler stays subscribed even
                // though Goal already points at the next step.
                await UniTask.NextFrame();
                UpdateSubscriptions(Goal);
            }
        
            OnGoalUpdated();
        }

        private void OnItemCrafted(GameEvent.ItemCraftedEventArgs args) {

            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
            if (goal == null)
                return;
        
            if (!goal.IsItemValid(args.Item)) {
                return;
            }
        
            // Rejects the craft if any ObjectTypeTag among the required tags differs from the
            // crafted item's object type; other kinds of tag are not checked here.
            if (goal.RequiredTags.Exists((x) => {
                if (x is Tags.ObjectTypeTag recipeTag
                    && args.Item.ObjectType != recipeTag) {
                    return true;
                }
                return false;
            })) {
                return;
            }

            SubmitProgress(goalProgress, args.Quantity);
        }

        private void OnPlantPlanted(GameEvent.PlantPlantedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
        
            if (goal == null || !goal.IsItemValid(args.Plant.Definition)) {
                return;
            }
        
            SubmitProgress(goalProgress, 1);
        }

        private void OnItemUsed(GameEvent.ItemUsedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
            if (goal == null)
                return;
        
            if (!goal.IsItemValid(args.Item)) {
                return;
            }
        
            // Every required tag must be present on the used instance, and a use whose Result is
            // false does not count.
            if (goal.RequiredTags.Exists(x => !((Moonfrost.Tags.ITagContainer)args.Instance).HasTag(x))) {
                return;
            }

            if (args.Result == false) {
                return;
            }
        
            SubmitProgress(goalProgress, 1);
        }

        private void OnItemPickedUp(GameEvent.ItemPickedUpEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;

            if (goal == null)
                return;
        
            // Only Collect goals count pickups, and they count the whole picked-up quantity.
            if (goal.Type != GoalType.Collect)
                return;
        
            if (!goal.IsItemValid(args.Item))
                return;
        
            SubmitProgress(goalProgress, args.Quantity);
        }


        private void OnItemDestroyed(GameEvent.ItemDestroyedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;

            if (goal == null)
                return;
        
            // Only destruction done with an item counts.
            if (!args.DamageDealer.ItemUsed)
                return;
        
            if (!goal.IsItemValid(args.Item))
                return;
        
            if (goal.RequiredTags.Exists(x => !((Moonfrost.Tags.ITagContainer)args.Instance).HasTag(x))) {
                return;
            }
        
            SubmitProgress(goalProgress, 1);        
        }

        private void OnTagAppliedByTool(GameEvent.TagAppliedByToolEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
        
            if (goal == null)
                return;

            // Events that have no instance are ignored.
            if (!args.Instance)
                return;
        
            if(!goal.IsItemValid(args.Item))
                return;

            // A Till goal needs the recipient to report the tilled state and does not check
            // RequiredTags.
            if (goal.Type == GoalType.Till) {
                if (!(args.Recipient as IAreaStatus).IsInState((x) => x.Tilled))
                    return;
            }

            // A Water goal needs a Space whose container holds content carrying every required
            // tag. An empty tag list passes, because TrueForAll returns true for an empty list.
            if (goal.Type == GoalType.Water) {
                var space = args.Recipient as Space;
                if (space == null)
                    return;

                var container = space.Owner.GetContainerAt(space.Coordinates);
                if (container == null)
                    return;

                ITagContainer recipientItem = container.Content;
                if (recipientItem == null)
                    return;
            
                if (!goal.RequiredTags.TrueForAll(x => recipientItem.HasTag(x))) {
                    return;
                }
            }
        
            SubmitProgress(goalProgress, 1);
        }

        private void OnItemSold(GameEvent.ItemSoldEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
            if (goal == null)
                return;
        
            if (!goal.IsItemValid(args.Item))
                return;
        
            SubmitProgress(goalProgress, args.Quantity);
        }

        private void OnConversationFinished(GameEvent.NPCDialogueEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;

            if (goal == null)
                return;
        
            // When the goal names no NPC, any conversation counts; otherwise the NPC's definition
            // must match.
            if (goal.NPCDefinition != null) {
                if (args.NPC == null
                    || args.NPC.Definition != goal.NPCDefinition) {
                    return;
                }
            }
        
            SubmitProgress(goalProgress, 1);
        }

        private void OnItemPlacedInBuildMode(GameEvent.ItemPlacedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
            if (goal == null)
                return;
        
            if (!goal.IsItemValid(args.Item))
                return;
        
            if (goal.RequiredTags.Exists(x => !((Moonfrost.Tags.ITagContainer)args.Instance).HasTag(x))) {
                return;
            }
        
            SubmitProgress(goalProgress, 1);
        }
    
        /// <summary>
        /// Any removal in build mode counts, with no item or tag filter.
        /// </summary>
        private void OnItemRemovedInBuildMode(GameEvent.ItemRemovedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            if (Goal == null)
                return;
        
            SubmitProgress(goalProgress, 1);
        }

        private void OnBuildModeConfirmed(GameEvent.BuildModeConfirmedEventArgs args) {
            var goalProgress = _playerProfile.GoalProgression;
            var goal = Goal;
            if (goal == null)
                return;

            // A filter of None counts both floors and walls; for example, a Build goal with 3
            // floors and 2 walls placed gets 5 with filter None and 2 with filter Wall. Goal types
            // other than Build or Demolish return without submitting, while an amount of 0 still
            // submits and fires OnGoalUpdated.
            var amount = 0;
            if (goal.Type == GoalType.Build) {
                amount += (goal.BuildFilter == BuildType.None || goal.BuildFilter == BuildType.Floor)
                    ? args.FloorsPlaced : 0;
                amount += (goal.BuildFilter == BuildType.None || goal.BuildFilter == BuildType.Wall)
                    ? args.WallsPlaced : 0;
            }
            else if (goal.Type == GoalType.Demolish) {
                amount += (goal.BuildFilter == BuildType.None || goal.BuildFilter == BuildType.Floor)
                    ? args.FloorsRemoved : 0;
                amount += (goal.BuildFilter == BuildType.None || goal.BuildFilter == BuildType.Wall)
                    ? args.WallsRemoved : 0;
            }
            else {
                return;
            }

            SubmitProgress(goalProgress, amount);
        }

        /// <summary>
        /// Each CompleteCurrent advances the step synchronously, before its await, so the loop ends
        /// after the remaining goals are done. Their popups and new subscriptions run on the next
        /// frame.
        /// </summary>
        public void CompleteAll() {
            while (Goal != null)
                CompleteCurrent();
        }

        public void CompleteCurrent() {
            // Submits exactly the remaining amount; for example, quantity 10 and progress 4 submit
            // 6, which completes the step.
            if (Goal != null)
                SubmitProgress(GoalProgression, Goal.Quantity - GoalProgression.StepProgress);
        }

        /// <summary>
        /// Stays null until the first gameplay phase, and Goal and TotalSteps depend on it.
        /// </summary>
        private PlayerGoalTrack _goalTrack;
        private SimpleConfigSODataLoader<PlayerGoalTrack> _goalTrackConfigLoader;
        private PlayerProfile _playerProfile;
    }
}
