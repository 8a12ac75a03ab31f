/*
 * Game service that turns event-bus gameplay events into analytics custom events and network
 * contribution records. Initialize only fetches the network service and event bus.
 * StartSendAnalytics must follow: it resolves the environment and user id, loads the matching
 * tracking preferences, starts Unity Analytics when sending is enabled, and then subscribes every
 * handler. Each handler builds name/value pairs and passes them to SendEvents, which records them,
 * logs them, both or neither according to the preferences. Destroy removes the same subscriptions.
 */
using System;
using System.Text;
using Cysharp.Threading.Tasks;
using Moonfrost.Network;
using Moonfrost.Services;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

namespace Moonfrost.Tracking
{
    public class AnalyticsService : IGameService
    {
        /// <summary>
        /// Event names passed to the CustomEvent constructor, so changing a value changes the name
        /// of the recorded event.
        /// </summary>
        private class CustomEventKeys
        {
            public const string PLANT_PLANTED = "planted";
            public const string PLANT_HARVESTED = "harvested";
            public const string ITEM_CRAFTED = "crafted";
            public const string ITEM_SOLD = "sold";
            public const string TOOL_USED = "toolUsed";
            public const string DECORATION_PLACED = "decorationPlaced";
            public const string WALL_PLACED = "wallPlaced";
            public const string BUILD_MODE_OPEN = "buildModeOpened";
            public const string BUILD_MODE_CLOSE = "buildModeClosed";
            public const string QUEST_COMPLETED = "questCompleted";
            public const string NPC_INTERACTED = "npcInteracted";
            public const string DIALOGUE_LINE = "dialogueLineTriggered";

        }

        /// <summary>
        /// Parameter names attached to events; several handlers share ITEM_NAME and ITEM_AMOUNT, so
        /// changing one affects each of them.
        /// </summary>
        private class CustomParameters
        {
            public const string ITEM_NAME = "itemName";
            public const string ITEM_AMOUNT = "itemAmount";
            public const string ITEM_PRICE = "sellprice";
            public const string ACTION_RESULT = "actionResult";
            public const string TIME_SPENT_IN_BUILD_MODE = "timeSpentInBuildMode";
            public const string QUEST_NAME = "questName";
            public const string QUEST_COMPELTION_TIME = "questCompletionTime";
            public const string WALL_AMOUNT = "wallAmount";
            public const string NPC_NAME = "npcName";
            public const string DIALOGUE_LINE_ID = "dialogueLineId";
            public const string DIALOGUE_LINE_TITLE = "dialogueLineTitle";
            public const string DIALOGUE_LINE_ACTORID = "dialogueLineActorId";
            public const string DIALOGUE_LINE_CONVERSATIONID = "dialogueLineConvesationId";
        }

        /// <summary>
        /// Keys passed to NetworkContribution.Add to name the kind of contribution.
        /// </summary>
        private class ContributionKeys
        {
            public const string HARVEST = "harvest";
            public const string CRAFT = "craft";
            public const string EARN = "earn";
        }

        /// <summary>
        /// Added before an item's GroupId when crafts and sales are also reported per group.
        /// </summary>
        private const string GROUP_PREFIX = "group_";
        private const string HARVEST_PREFIX = "harvest_";
        private const string PLANT_PREFIX = "plant_";
        private const string CRAFT_PREFIX = "craft_";
        private const string CURRENCY_PREFIX = "sold_";
        private const string CURRENCY_SUFFIX = "_for";

        /// <summary>
        /// Set in Initialize; handlers read _network, and Subscribe and Unsubscribe use
        /// _eventManager.
        /// </summary>
        private NetworkService _network;
        private EventBus _eventManager;

        /// <summary>
        /// Set by StartSendAnalytics through GetConfiguration; SendEvents reads the flags, and
        /// _userId becomes the Unity Services user id.
        /// </summary>
        private TrackingConfig.TrackingPreferences _currentConfig;
        private string _userId;

        #region Custom Events

        public void PlantPlanted(GameEvent.PlantPlantedEventArgs args)
        {
            SendEvents(CustomEventKeys.PLANT_PLANTED, (CustomParameters.ITEM_NAME, args.Plant.Definition.Name));
        }

        public void ItemPickedUp(GameEvent.ItemPickedUpEventArgs args)
        {
            // Pickups are reported under the harvested event name with the picked-up quantity.
            SendEvents(CustomEventKeys.PLANT_HARVESTED,
                (CustomParameters.ITEM_NAME, args.Item.Name),
                (CustomParameters.ITEM_AMOUNT, args.Quantity)
            );

            // The ?. skips the contribution when NetworkContribution is null, so the analytics
            // event is still sent.
            _network.NetworkContribution?.Add(ContributionKeys.HARVEST, args.Item.Id, args.Item.GroupId, args.Quantity);

        }

        public void ItemCrafted(GameEvent.ItemCraftedEventArgs args)
        {
            // Each craft is sent once under the item name and, when the item has a group, again
            // under the prefixed group; 3 items of group "herb" give events for the item and for
            // "group_herb", both with amount 3.
            ItemCrafted(args.Item.Name, args.Quantity);  
            
            if(!string.IsNullOrEmpty(args.Item.GroupId))
            {
                ItemCrafted(GROUP_PREFIX + args.Item.GroupId, args.Quantity);
            }

            _network.NetworkContribution?.Add(ContributionKeys.CRAFT, args.Item.Id, args.Item.GroupId, args.Quantity);
        }

        /// <summary>
        /// Shared by the item and group reports so that both use the same event shape.
        /// </summary>
        private void ItemCrafted(string name, int count)
        {
            SendEvents(CustomEventKeys.ITEM_CRAFTED,
                (CustomParameters.ITEM_NAME, name),
                (CustomParameters.ITEM_AMOUNT, count)
            );
        }

        private void ItemSold(string name, int price)
        {
            SendEvents(CustomEventKeys.ITEM_SOLD,
                (CustomParameters.ITEM_NAME, name),
                (CustomParameters.ITEM_PRICE, price)
            );
        }

        public void ItemSold(GameEvent.ItemSoldEventArgs args)
        {
            ItemSold(args.Item.Name, args.Price);
            
            if(!string.IsNullOrEmpty(args.Item.GroupId))
            {
                ItemSold(GROUP_PREFIX + args.Item.GroupId, args.Price);
            }

            // Earnings are contributed with empty item and group ids and the sale price as the
            // amount.
            _network.NetworkContribution?.Add(ContributionKeys.EARN, "", "", args.Price);
        }

        /// <summary>
        /// Private handlers like this one are reached only through the bus subscriptions made in
        /// Subscribe.
        /// </summary>
        private void ItemUsed(GameEvent.ItemUsedEventArgs args)
        {
            SendEvents(CustomEventKeys.TOOL_USED,
                (CustomParameters.ITEM_NAME, args.Item.Name),
                (CustomParameters.ACTION_RESULT, args.Result)
            );
        }

        private void BuildModeOpened(GameEvent.BuildModeOpened args)
        {
            SendEvents(CustomEventKeys.BUILD_MODE_OPEN);
        }

        private void BuildModeClosed(GameEvent.BuildModeClosed args)
        {
            // The time comes from the event args as given; no conversion happens here.
            SendEvents(CustomEventKeys.BUILD_MODE_CLOSE, (CustomParameters.TIME_SPENT_IN_BUILD_MODE, args.TimeSpentInBuildMode));
        }

        private void QuestCompleted(GameEvent.QuestCompleted args)
        {
            SendEvents(CustomEventKeys.QUEST_COMPLETED,
                (CustomParameters.QUEST_NAME, args.QuestName),
                (CustomParameters.QUEST_COMPELTION_TIME, args.QuestCompletionTime)
            );
        }

        private void BuildModeDecorationPlaced(GameEvent.ItemPlacedEventArgs args)
        {
            SendEvents(CustomEventKeys.DECORATION_PLACED, (CustomParameters.ITEM_NAME, args.Item.PrefabName));
        }

        private void BuildModeWallPlaced(GameEvent.BuildModeWallsPlacedEventArgs args)
        {
            SendEvents(CustomEventKeys.WALL_PLACED, (CustomParameters.WALL_AMOUNT, args.WallsPlaced));
        }

        private void OnNPCInteract(GameEvent.NPCInteractionEventArgs args)
        {
			SendEvents(CustomEventKeys.NPC_INTERACTED, (CustomParameters.NPC_NAME, args.NpcName));
        }

        private void OnDialogueLine(GameEvent.DialogueLineEventArgs args)
        {
			SendEvents(CustomEventKeys.DIALOGUE_LINE,
                (CustomParameters.DIALOGUE_LINE_TITLE, args.DialogueLineTitle),
                (CustomParameters.DIALOGUE_LINE_ACTORID, args.ActorId),
                (CustomParameters.DIALOGUE_LINE_CONVERSATIONID, args.ConversantId),
                (CustomParameters.DIALOGUE_LINE_ID, args.DialogueEntryId)
            );
        }
        #endregion




        /// <summary>
        /// Caches the service-locator lookup on first read; later reads skip the locator.
        /// </summary>
        private static AnalyticsService s_self => s_selfCached ??= ServiceLocator.Active.Get<AnalyticsService>();
        private static AnalyticsService s_selfCached;

        public string Name => "Analytics";
        /// <summary>
        /// Reports success at once; no analytics starts until StartSendAnalytics.
        /// </summary>
        public void Initialize(Action<bool> callback)
        {
            _network = ServiceLocator.Active.Get<NetworkService>();
            _eventManager = ServiceLocator.Active.Get<EventBus>();

            callback.Invoke(true);
        }

        /// <summary>
        /// Must run after Initialize, since GetConfiguration reads _network. Handlers are
        /// subscribed even when sending is off, so logging alone still works.
        /// </summary>
        public async UniTask StartSendAnalytics()
        {
            _currentConfig = GetConfiguration();

            if (_currentConfig.SendAnalytics)
            {
                // Passes the chosen environment and user id to Unity Services before it
                // initializes.
                var options = new InitializationOptions()
                    .SetOption("com.unity.services.core.environment-name", _currentConfig.Environment)
                    .SetOption("com.unity.services.core.analytics-user-id", _userId);

                // Data collection starts only after the services have finished initializing.
                await UnityServices.InitializeAsync(options);
                
                Unity.Services.Analytics.AnalyticsService.Instance.StartDataCollection();
            }

            Subscribe();
        }

        /// <summary>
        /// Offline play or a disabled network gives the key "offline" and the device id; otherwise
        /// the key is the main config's environment and the id is the account username.
        /// TrackingConfig falls back to "dev" when the key has no entry.
        /// </summary>
        private TrackingConfig.TrackingPreferences GetConfiguration()
        {
            string environmentKey = "";

            if (!_network.Enabled || _network.IsPlayingOffline)
            {
                environmentKey = "offline";
                _userId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                environmentKey = _network.MainConfigMediator.MainConfigData.environment;
                _userId = _network.NetworkAccount.AccountData.username;
            }

            // A new loader is made on each call, so its cached asset does not carry over between
            // calls.
            TrackingConfigLoader configLoader = new TrackingConfigLoader();
            return configLoader.GetTrackingConfiguration().GetPreferencesForEnvironment(environmentKey);
        }

        /// <summary>
        /// Each subscription here needs a matching line in Unsubscribe, or Destroy leaves that
        /// handler attached to the bus.
        /// </summary>
        private void Subscribe()
        {
            _eventManager.Subscribe<GameEvent.PlantPlantedEventArgs>(PlantPlanted);
            _eventManager.Subscribe<GameEvent.ItemPickedUpEventArgs>(ItemPickedUp);
            _eventManager.Subscribe<GameEvent.ItemSoldEventArgs>(ItemSold);
            _eventManager.Subscribe<GameEvent.ItemUsedEventArgs>(ItemUsed);
            _eventManager.Subscribe<GameEvent.ItemCraftedEventArgs>(ItemCrafted);
            _eventManager.Subscribe<GameEvent.BuildModeOpened>(BuildModeOpened);
            _eventManager.Subscribe<GameEvent.BuildModeClosed>(BuildModeClosed);
            _eventManager.Subscribe<GameEvent.QuestCompleted>(QuestCompleted);
            _eventManager.Subscribe<GameEvent.BuildModeWallsPlacedEventArgs>(BuildModeWallPlaced);
            _eventManager.Subscribe<GameEvent.ItemPlacedEventArgs>(BuildModeDecorationPlaced);
            _eventManager.Subscribe<GameEvent.NPCInteractionEventArgs>(OnNPCInteract);
            _eventManager.Subscribe<GameEvent.DialogueLineEventArgs>(OnDialogueLine);
        }

        private void Unsubscribe()
        {
            _eventManager.Unsubscribe<GameEvent.PlantPlantedEventArgs>(PlantPlanted);
            _eventManager.Unsubscribe<GameEvent.ItemPickedUpEventArgs>(ItemPickedUp);
            _eventManager.Unsubscribe<GameEvent.ItemSoldEventArgs>(ItemSold);
            _eventManager.Unsubscribe<GameEvent.ItemUsedEventArgs>(ItemUsed);
            _eventManager.Unsubscribe<GameEvent.ItemCraftedEventArgs>(ItemCrafted);
            _eventManager.Unsubscribe<GameEvent.BuildModeOpened>(BuildModeOpened);
            _eventManager.Unsubscribe<GameEvent.BuildModeClosed>(BuildModeClosed);
            _eventManager.Unsubscribe<GameEvent.QuestCompleted>(QuestCompleted);
            _eventManager.Unsubscribe<GameEvent.BuildModeWallsPlacedEventArgs>(BuildModeWallPlaced);
            _eventManager.Unsubscribe<GameEvent.ItemPlacedEventArgs>(BuildModeDecorationPlaced);
            _eventManager.Unsubscribe<GameEvent.NPCInteractionEventArgs>(OnNPCInteract);
            _eventManager.Unsubscribe<GameEvent.DialogueLineEventArgs>(OnDialogueLine);
        }

        /// <summary>
        /// Removes only the bus subscriptions; Unity Analytics collection is not stopped here.
        /// </summary>
        public void Destroy()
        {
            Unsubscribe();
        }

        /// <summary>
        /// The send flag and the log flag act independently: either, both or neither may apply to
        /// one event.
        /// </summary>
        private void SendEvents(string eventName, params (string, object)[] parameters)
        {
            if (_currentConfig.SendAnalytics)
            {
                ComposeAnalyticsEvent(eventName, parameters);
            }

            if (_currentConfig.LogAnalytics)
            {
                LogAnalyticsEvent(eventName, parameters);
            }
        }

        /// <summary>
        /// Copies each (name, value) pair onto one CustomEvent and records it with the Unity
        /// Analytics instance.
        /// </summary>
        private void ComposeAnalyticsEvent(string eventName, params (string, object)[] parameters)
        {
            CustomEvent e = new CustomEvent(eventName);

            foreach (var param in parameters)
            {
                e.Add(param.Item1, param.Item2);
            }
            Unity.Services.Analytics.AnalyticsService.Instance.RecordEvent(e);
        }

        private void LogAnalyticsEvent(string eventName, params (string, object)[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            // Writes each tuple in its default text form, for example "(itemName,
            // Carrot),(itemAmount, 2)"; an event without parameters logs an empty string.
            sb.AppendJoin(',', parameters);

            Debug.Log($"ANX event \"{eventName}\", parameters = \"{sb}\"");
        }
    }
}
