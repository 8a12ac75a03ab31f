using Cysharp.Threading.Tasks;
using CALVAREN.Serialisation;
using Moonfrost.Data;
using Moonfrost.Items;
using Moonfrost.Items.Data;
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap.Data;
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Moonfrost.WorldMap.Tiling
{
    /// <summary>
    /// Encapsulates the logic for a tile that has a status element AND stateful properties to carry out its effect over
    /// time.  Discrete statuses (e.g., the state doesn't change over time to result in a tile property change) do not
    /// require this extended encapsulation. For example, for a "burned" status, the changes are baked in to the map tile
    /// asset, and timers a for color shift entirely cosmetic; special behaviour is required for a the "parched" status
    /// which changes the tile to dust after a specific time has elapsed.
    /// </summary>
    public abstract class TileTerrainStatus : IStatusProcessor<PhysicalStateTag>, ICustomSerializable
    {
        /// <summary>
        /// Empty while the status is inactive; otherwise it holds the text of the timer's start
        /// result.
        /// </summary>
        private string _activationTimestamp = string.Empty;
        private AssetReferenceT<GameObject> _statusAsset;
        private string _statusItemId;
        private PhysicalStateTag _tag;
        protected TileTerrain _tile;
        protected ITagContainer<MaterialTag, TagCollection<MaterialTag>> _material;
        protected GameObject _statusItemGameObject;
        protected Timer _statusTimer;
        /// <summary>
        /// The status counts as active exactly while its timer runs.
        /// </summary>
        private bool IsActive => _statusTimer.IsRunning;

        protected TileTerrainStatus(TileTerrain tile, TileTerrainStatusData data)
        {
            _tile = tile;
            _material = tile;
            _statusAsset = data.StatusAsset;
            _statusItemId = data.StatusItemId;
            // Copied so each tile's status runs its own timer instead of sharing the configured
            // default.
            _statusTimer = data.StatusTimerDefault.GetCopy();
        }

        /// <summary>
        /// Invoked after the duration has elapsed; the owner should listen for this event in order to be notified when
        /// the state has expired.
        /// </summary>
        public event Action OnExpired = () => { };

        /// <summary>
        /// Callback handler to process the effect of the tile status.
        /// </summary>
        /// <param name="tag">Hashed 'tag' identifier of the effect status.</param>
        /// <param name="active">Flag indicating whether the status has been applied (true) or removed (false)</param>
        public bool SetInstant(PhysicalStateTag tag, bool active)
        {
            // When the concrete status refuses, nothing changes and false is returned.
            if (!CanBeApplied())
            {
                return false;
            }

            _tag = tag;
            if (active)
            {
                // Reapplying a running status restarts the timer from now and keeps the visual
                // already shown.
                if (_statusTimer.IsRunning)
                {
                    _statusTimer.Stop();
                    _activationTimestamp = _statusTimer.Start(OnStateExpired).ToString();
                }
                else
                {
                    // The visual loads asynchronously and is not awaited; the timer starts at
                    // once.
                    SetStatusEffect().Forget();
                    _activationTimestamp = _statusTimer.Start(OnStateExpired).ToString();
                }
            }
            else
            {
                RemoveStatusEffect();
                _statusTimer.Stop();
                _activationTimestamp = string.Empty;
            }
            return true;
        }

        /// <summary>
        /// Restores a saved status without checking CanBeApplied. The timer resumes from the parsed
        /// saved timestamp, not from now.
        /// </summary>
        public void Load(PhysicalStateTag tag, string time)
        {
            _tag = tag;
            SetStatusEffect().Forget();
            _activationTimestamp = time;
            _statusTimer.Load(OnStateExpired, GameTimestamp.Parse(time));
        }

        /// <summary>
        /// Removes (i.e., stops) the timer.
        /// </summary>
        public void Cleanup()
        {
            _statusTimer.Stop();
            _activationTimestamp = null;
            RemoveStatusEffect();
        }

        /// <summary>
        /// Returns a flag indicating whether this status can be applied, based on whatever checks the concrete custom
        /// logic provides.
        /// </summary>
        protected virtual bool CanBeApplied() => true;

        /// <summary>
        /// Listeners are told first, then the timer is stopped and the tag removed from the tile.
        /// </summary>
        protected virtual void OnStateExpired(TimedEvent sourceEvent)
        {
            OnExpired.Invoke();
            _statusTimer.Stop();
            ((ITagContainer)_tile).RemoveTag(_tag);
        }

        protected virtual async UniTask SetStatusEffect()
        {
            // The status object is instantiated once, then only hidden and shown again.
            if (_statusItemGameObject == null)
            {
                _statusItemGameObject = await Addressables.InstantiateAsync(_statusAsset);

                if (!string.IsNullOrEmpty(_statusItemId))
                {
                    ClientItemAccessor accessor =
                        await ServiceLocator.Active.Get<ItemDataService>().GetItemAccessor(_statusItemId);
                    _statusItemGameObject.GetComponent<StaticItem>()?.Initialise(accessor, null, null);
                }

                // Placed at the tile's centre and parented under the map's status-item host.
                _statusItemGameObject.transform.position = _tile.WorldPos;
                _statusItemGameObject.transform.SetParent(_tile.Owner.MapObjectHosts.StatusItems);
            }
            else
            {
                _statusItemGameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hides rather than destroys, so the next SetStatusEffect reuses the same object.
        /// </summary>
        protected virtual void RemoveStatusEffect()
        {
            if (_statusItemGameObject != null)
            {
                _statusItemGameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Empty unless a tag is set and the timer runs; otherwise "tagId-timestamp", the format
        /// LoadTags reads back.
        /// </summary>
        string ICustomSerializable.SerializeCustom() => _tag == null || !IsActive
            ? string.Empty
            : $"{((IIdentifiable<string>)_tag).Id}-{_activationTimestamp}";
    }
}
