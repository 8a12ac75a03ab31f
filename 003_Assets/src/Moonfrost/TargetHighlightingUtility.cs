/*
 * Keeps selection highlights and placement previews in step with targeting changes and the
 * player's command queue. SetSelected records each target in a permanent set, which command cancel
 * and reset clear, or a transient set. It clears visuals only once a target is in neither set.
 * Targets whose containers hold no content get a pooled icon keyed by position instead. Targeting
 * validation moves the held placeable item over the interact target and flags whether it fits,
 * while queued placement commands spawn previews that are destroyed on reset.
 * SetTargetingDataSource must be called before events arrive, since every handler reads the
 * targeting source.
 */
using System.Collections.Generic;
using Moonfrost.Character;
using Moonfrost.Character.Actions.Mediators;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Input;
using Moonfrost.Items;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Pool;

namespace Moonfrost
{
    public class TargetHighlightingUtility
    {
        private static string s_ActionIconLabel = "ActionIcon";
        
        private ITargetingDataReader _targetingInfo;
        private GameObject _actionIconGameObject;
        private IObjectPool<GameObject> _tempHighlighterPool;
        private PlayerEquipmentMediator _playerEquipmentMediator = null;

        /// <summary>
        /// One target can sit in both sets. Deselecting one kind keeps its visuals while the other
        /// set still holds it.
        /// </summary>
        private HashSet<ITarget> _permanentHighlights = new();
        private HashSet<ITarget> _targetHighlights = new();

        /// <summary>
        /// Preview objects for queued placement commands, keyed by target position and destroyed in
        /// OnCommandsReset.
        /// </summary>
        private Dictionary<Vector3, GameObject> _placementHighlights = new();
        
        /// <summary>
        /// Pooled icons keyed by target position, so two targets at the same position share one
        /// icon.
        /// </summary>
        private Dictionary<Vector3, GameObject> _tempHighlights = new();
        
        /// <summary>
        /// Each construction overwrites this, so the most recently built instance is the one
        /// reached statically.
        /// </summary>
        public static TargetHighlightingUtility Instance = null;
        
        public TargetHighlightingUtility()
        {
            Instance = this;
            
            InitialiseHighlighter();
        }

        public void SetPlayerCharacterActionMediator(IActionMediatorInfo actionMediatorInfo)
        {
            actionMediatorInfo.OnCommandQueued += OnCommandQueued;
            actionMediatorInfo.OnCommandExecution += OnCommandExecution;
            actionMediatorInfo.OnCommandCancelled += OnCommandCancelled;
            actionMediatorInfo.OnCommandsReset += OnCommandsReset;
        }
        
        public void SetTargetingDataSource(ITargetingDataReader targetingReader, PlayerEquipmentMediator playerEquipmentMediator)
        {
            _targetingInfo = targetingReader;
            _playerEquipmentMediator = playerEquipmentMediator;
            
            _targetingInfo.OnTargetValidated += OnTargetValidated;
            _playerEquipmentMediator.OnActiveHotbarSlotChanged += OnActiveHotbarSlotChanged;
        }

        private void OnActiveHotbarSlotChanged()
        {
            var slotData = _playerEquipmentMediator.EquipmentData.activeHotbarSlot;

            _ = slotData.IsEmpty;
        }

        private void InitialiseHighlighter()
        {
            // WaitForCompletion blocks until the icon prefab is loaded, so the pool's create
            // callback always has a prefab to copy.
            _actionIconGameObject = Addressables.LoadAssetAsync<GameObject>(s_ActionIconLabel).WaitForCompletion();

            // Pool arguments are create, activate on get, deactivate on release, no destroy
            // callback, and collection check on, so a double release throws. The initial capacity
            // is 10 and at most 10000 inactive objects are kept.
            _tempHighlighterPool = new ObjectPool<GameObject>(InstantiateHighlight, OnGetHighlightFromPool,
                OnReleaseHightlightToPool, null, true, 10, 10000);
        }

        public void SetSelected(IAreaStatus target, IEnumerable<IContainer> containers,
            bool selected, bool isPermanent, bool isInvalid)
        {
            // While a placeable item is held, even a selected call falls through to the deselect
            // branch.
            var targetPlaceableItem = _targetingInfo.GetPlaceableItem();

            if(selected && !targetPlaceableItem)
            {
                // When highlighting on use is off, the target is recorded in neither set.
                if(!_targetingInfo.ShouldHighlightOnUse())
                {
                    return;
                }
                
                //Add highlight to map object
                if(isPermanent)
                {
                    _permanentHighlights.Add(target);
                }
                else
                {
                    _targetHighlights.Add(target);
                }

                bool succeededOnAllContainers = false;
                
                //Set highlight on containers attached to this mapObject
                foreach(var container in containers)
                {
                    if(container == null || container.Content == null)
                    {
                        continue;
                    }

                    // The flag turns true once any container has content, so the pooled icon is
                    // used only when no container has content or none are given.
                    succeededOnAllContainers = true;
                    container.Content.SetSelected(selected, isPermanent, isInvalid);
                }

                // TryGetValue keeps a position from getting a second icon.
                if(succeededOnAllContainers == false && !_tempHighlights.TryGetValue(target.Position, out var highlight))
                {
                    highlight = _tempHighlighterPool.Get();
                    _tempHighlights.Add(target.Position, highlight);
                    UpdateTargetHighlightPosition(highlight, target);
                }
            }
            else
            {
                // The matching tag is removed first. If the other set still holds the target, its
                // visuals stay and the method returns.
                if(isPermanent)
                {
                    _permanentHighlights.Remove(target);

                    //Force the target to remove the permanent tag
                    if(_targetHighlights.Contains(target))
                    {
                        return;
                    }
                }
                else
                {
                    _targetHighlights.Remove(target);

                    if(_permanentHighlights.Contains(target))
                    {
                        return;
                    }
                }
                
                foreach(var container in containers)
                {
                    if(container == null || container.Content == null)
                    {
                        continue;
                    }

                    container.Content.SetSelected(false, isPermanent, isInvalid);
                }

                // Returning the icon to the pool also deactivates it through the release callback.
                if(_tempHighlights.TryGetValue(target.Position, out var highlight))
                {
                    _tempHighlights.Remove(target.Position);
                    _tempHighlighterPool.Release(highlight);
                }
            }
        }

        private void OnTargetValidated()
        {
            if(!_targetingInfo.IsPlacementEnabled() )
            {
                return;
            }

            EquippableItem equippableItem = _targetingInfo.GetPlaceableItem();

            ITarget target = _targetingInfo.GetInteractTarget();
            
            if(equippableItem != null)
            {
                bool validTarget = false;

                if(target != null)
                {
                    // Passes targets that are not Unity objects, and Unity objects that still
                    // exist. Unity's overloaded != treats destroyed objects as null.
                    if((target is Object) == false || (target as Object) != null)
                    {
                        // Reparents the item to its hierarchy's root transform and puts it at the
                        // target's processed map position with no local rotation.
                        equippableItem.transform.SetParent(equippableItem.transform.root);

                        equippableItem.transform.localPosition =
                            equippableItem.GetProcessedMapPosition(target.Position);

                        equippableItem.transform.localRotation = Quaternion.identity;

                        // Only a container that accepts the item's area shape makes the preview
                        // placeable.
                        if(target is IContainer container)
                        {
                            validTarget = container.CanAcceptShape(equippableItem.Definition.AreaShape);
                            
                            equippableItem.Puppet.UpdateIsPlaceable(validTarget);
                        }
                        else
                        {
                            equippableItem.Puppet.UpdateIsPlaceable(false);
                        }
                        
                        // While a placeable is previewed over a live target, every pooled icon is
                        // released and the position map is cleared.
                        foreach(var highlight in _tempHighlights.Values)
                        {
                            _tempHighlighterPool.Release(highlight);
                        }
                            
                        _tempHighlights.Clear();
                    
                        return;
                    }
                }

                // Reached when there is no live target, and the preview is marked not placeable.
                equippableItem.Puppet.UpdateIsPlaceable(false);
            }
        }

        private void UpdateTargetHighlightPosition(GameObject highlight, ITarget target)
        {
            // Lifts the icon 0.03 units above the target position.
            highlight.transform.position = target.Position + Vector3.up * 0.03f;
        }

        private void OnCommandQueued(Command command)
        {
            if(!_targetingInfo.ShouldHighlightOnUse())
            {
                return;
            }
            
            if(_targetingInfo.IsPlacementEnabled()
               && _targetingInfo.GetPlaceableItem() != null)
            {
                // Each queued placement gets its own instance from the item definition, placed at
                // the command target's map position as a placeable preview.
                var itemInstance = _targetingInfo.GetPlaceableItem().Definition.GetInstanceForCharacter();

                itemInstance.transform.SetParent(itemInstance.transform.root);

                itemInstance.transform.localPosition =
                    itemInstance.GetProcessedMapPosition(command.Target.Position);

                _placementHighlights.TryAdd(command.Target.Position, itemInstance.gameObject);

                itemInstance.Puppet.UpdateIsPlaceable(true);
            }
        }

        private void OnCommandExecution(Command command)
        {
            EquippableItem equippableItem =
                _targetingInfo.GetPlaceableItem();

            // Once a command executes, the held item's preview is marked not placeable.
            if(_targetingInfo.IsPlacementEnabled() && equippableItem != null)
            {
                equippableItem.Puppet.UpdateIsPlaceable(false);
            }
        }

        private void OnCommandCancelled(Command command, bool isCurrentCommand)
        {
            // Deselects the cancelled command's target with the permanent flag set.
            command.Target.SetSelected(false, true, false);
        }

        private void OnCommandsReset()
        {
            // Iterates a copy so the loop is unaffected if SetSelected changes
            // _permanentHighlights.
            foreach(var permanentTarget in new List<ITarget>(_permanentHighlights))
            {
                permanentTarget.SetSelected(false, true, false);
            }

            _permanentHighlights.Clear();

            // With the permanent highlights gone, the current use and interact targets get their
            // transient highlight back.
            if(_targetingInfo.GetUseTarget() != null)
            {
                _targetingInfo.GetUseTarget().SetSelected(true, false, false);
            }

            if(_targetingInfo.GetInteractTarget() != null)
            {
                _targetingInfo.GetInteractTarget().SetSelected(true, false, false);
            }

            // Every placement preview created by OnCommandQueued is destroyed here.
            foreach(var gameObject in _placementHighlights.Values)
            {
                Object.Destroy(gameObject);
            }
            
            _placementHighlights.Clear();
        }

        /// <summary>
        /// Pool create callback, which makes a new instance of the loaded action icon prefab.
        /// </summary>
        private GameObject InstantiateHighlight()
        {
            return Object.Instantiate(_actionIconGameObject);
        }

        private void OnGetHighlightFromPool(GameObject gameObject)
        {
            gameObject.SetActive(true);
        }
        
        private void OnReleaseHightlightToPool(GameObject gameObject)
        {
            gameObject.SetActive(false);
        }
    }
}
