/*
 * Runs a creature in the world each frame. Initialise binds a definition, gathers the child
 * Modules sorted by descending Priority and starts their interaction components. Update then polls
 * running interactions, lets modules compete to execute, and drives facing and animation from the
 * NavMeshAgent. An interaction goes to the highest-priority eligible module, and the creature
 * stays flagged as interacting until none of the accepting components is running. A move sets an
 * agent destination and, on success, moves the creature's registration from its current container
 * to the target. PlaceTo positions the transform only while no move target is pending.
 */
using DG.Tweening;
using Moonfrost.Behaviour;
using Moonfrost.Character.Actions.Commands;
using Moonfrost.Creatures.InteractionComponents;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using CALVAREN.Serialisation;
using System;
using System.Collections.Generic;
using System.Linq;
using RoboRyanTron.Unite2017.Variables;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;
using Moonfrost.Services;

namespace Moonfrost.Creatures
{
    public class Creature : MonoBehaviour, IModuleOwner, ICreature, ITarget, ISelectableTarget, ICreatureTagContainer, ITagContainer, ITagContainer<PhysicalStateTag, PhysicalStateCollection>, ITagContainer<ObjectTypeTag, ObjectTypeCollection>, ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>, IMoving, IWorldObject, IVisibilityToggle
    {
        [SerializeField] protected BasePuppet _puppet;
        [SerializeField, FormerlySerializedAs("m_selectionFrame")] protected GameObject _selectionFrame;
        [SerializeField, FormerlySerializedAs("m_animatorCtrl")] protected Animator _animatorCtrl;
        /// <summary>
        /// Fetched and disabled in Awake; UpdateModules enables it on every frame, so the agent
        /// first acts during the creature's first Update.
        /// </summary>
        protected NavMeshAgent _agent;

        /// <summary>
        /// Filled by Initialise from child Module components and sorted by descending Priority;
        /// UpdateModules relies on that order to stop its search early.
        /// </summary>
        protected List<Module> _modules = new List<Module>();

        /// <summary>
        /// Module whose Execute returned true; it runs again at the start of each UpdateModules
        /// until it stops executing.
        /// </summary>
        protected Module _currentModule;

        /// <summary>
        /// Components whose Interact returned true; the list is cleared once none of them reports
        /// running.
        /// </summary>
        private List<IInteractionComponent> _currentInteractionStack = new List<IInteractionComponent>();
        protected MapLoader _mapLoader;

        protected bool _inInteraction;

        /// <summary>
        /// Container the agent is heading to, set by a successful Move; cleared near arrival or
        /// when an interaction starts, and while set PlaceTo leaves the transform where it is.
        /// </summary>
        public IContainer TargetTile { get; protected set; }

        public CreatureDefinition Definition { get; protected set; }

        public IContainer Container { get; protected set; }

        protected PuppetVisualState _puppetVisualState;

        private void Awake()
        {
            _agent = GetComponent<NavMeshAgent>();
            _agent.enabled = false;

            _puppetVisualState = new PuppetVisualState(_puppet);
        }

        protected virtual void Start()
        {
            _selectionFrame?.SetActive(false);
        }

        public virtual void Initialise(CreatureDefinition definition)
        {
            Definition = definition;

            // A missing MapLoader is only logged; Update retries the lookup on every frame while
            // it is null.
            _mapLoader = ServiceLocator.Active.Get<MapLoader>();
            if (_mapLoader == null)
            {
                Debug.LogError("MapLoader not found!");
            }

            // The true argument also collects modules on inactive children; those stay in the list
            // and are skipped later by the activeSelf checks.
            _modules = new List<Module>(GetComponentsInChildren<Module>(true));

            // Subtracting x1 from x2 sorts by descending Priority, e.g. priorities 1, 5, 3 become
            // 5, 3, 1.
            _modules.Sort((x1, x2) =>
            {
                return x2.Priority - x1.Priority;
            });

            foreach (var module in _modules)
            {
                module.Initialize();

                foreach (IInteractionComponent interactionComponent in module.InteractionComponents)
                {
                    interactionComponent.Initialize(this);
                }
            }

            // Runs after Definition is assigned because the ObjectTypeCollection is built from it.
            InitialiseTags();
        }

        protected virtual void Update()
        {
            if (_mapLoader == null) { _mapLoader = ServiceLocator.Active.Get<MapLoader>(); }

            UpdateInteractions();
            UpdateModules();

            // While the agent is steering, the creature faces its desired direction after
            // ToolsMath.SnapDirXZ.
            if (_agent.desiredVelocity.magnitude > 0.0f)
            {
                transform.rotation = Quaternion.LookRotation(ToolsMath.SnapDirXZ(_agent.desiredVelocity.normalized), Vector3.up);
            }
            else
            {
                // At rest the yaw snaps to the nearest multiple of 45: 100 degrees gives 100/45 ≈
                // 2.22, which rounds to 2, so 90.
                var yAngle = Mathf.Round(transform.localEulerAngles.y / 45f) * 45f;
                transform.rotation = Quaternion.Euler(0f, yAngle, 0f);
            }
            _animatorCtrl.SetFloat("velocity", _agent.velocity.magnitude);

            // Within half a unit of the destination the move counts as finished and TargetTile is
            // cleared, so later PlaceTo calls reposition the transform again.
            if (_agent.isOnNavMesh && _agent.remainingDistance < 0.5f)
            {
                TargetTile = null;
            }
        }

        #region ITagContainer

        /// <summary>
        /// These collections are null until InitialiseTags has run.
        /// </summary>
        PhysicalStateCollection ITagContainer<PhysicalStateTag, PhysicalStateCollection>.Tags => _physicalStates;
        ObjectTypeCollection ITagContainer<ObjectTypeTag, ObjectTypeCollection>.Tags => _objectTypeTags;
        TagCollection<MentalStateTag> ITagContainer<MentalStateTag, TagCollection<MentalStateTag>>.Tags => _mentalStates;

        protected PhysicalStateCollection _physicalStates;
        protected ObjectTypeCollection _objectTypeTags;
        protected TagCollection<MentalStateTag> _mentalStates;

        /// <summary>
        /// Replaces all three collections, so calling it again discards any tags gathered since the
        /// last call.
        /// </summary>
        public void InitialiseTags()
        {
            _physicalStates = new PhysicalStateCollection(this);
            _objectTypeTags = new ObjectTypeCollection(Definition);
            _mentalStates = new TagCollection<MentalStateTag>();
        }

        #endregion

        #region ISelectable

        void ISelectableTarget.SetSelected(bool selected, bool isPermanent, bool isInvalid)
        {
            _puppetVisualState.SetSelected(selected, isInvalid);
        }

        #endregion

        #region Interactions

        /// <summary>
        /// Always true; whether any module can actually respond is decided inside Interact.
        /// </summary>
        bool ICreature.CanInteract(IItemUser sender)
        {
            return true;
        }

        void ICreature.Interact(IItemUser sender)
        {
            // Starting an interaction drops any pending move target.
            TargetTile = null;
            Interact(sender);
        }

        bool ICreature.IsInInteraction()
        {
            return _inInteraction;
        }

        /// <summary>
        /// Passes a null sender to Evaluate and CanInteract and returns at the first eligible
        /// module in list order, which is the highest priority after Initialise's sort. isSeen
        /// comes from the first component that can interact.
        /// </summary>
        bool ICreature.HasValidInteraction(out bool isSeen)
        {
            foreach (var module in _modules)
            {
                if (module.Priority < 0)
                    continue;
                if (!module.gameObject.activeSelf)
                    continue;
                if ((module.InteractionComponents.Count <= 0) || (!module.Evaluate(null)))
                    continue;

                foreach (var interactionComponent in module.InteractionComponents)
                {
                    if (interactionComponent.CanInteract(null))
                    {
                        isSeen = interactionComponent.IsFoundInteractionSeen();
                        return true;
                    }
                }
            }
            isSeen = false;

            return false;
        }

        /// <summary>
        /// Picks the eligible module with the strictly highest Priority. Negative priorities,
        /// inactive objects, modules without components or failing Evaluate, and modules with no
        /// component able to interact are skipped. On a tie the first module found is kept, e.g. of
        /// two modules at priority 4 the earlier one wins.
        /// </summary>
        protected virtual void Interact(IItemUser sender)
        {
            Module maxPriorityModule = null;

            foreach (var module in _modules)
            {
                if (module.Priority < 0)
                    continue;
                if (!module.gameObject.activeSelf)
                    continue;
                if (maxPriorityModule != null && module.Priority <= maxPriorityModule.Priority)
                    continue;
                if ((module.InteractionComponents.Count <= 0) || (!module.Evaluate(sender)))
                    continue;

                bool atLeastOneInteractionComponentAvailable = false;
                foreach (IInteractionComponent interactionComponent in module.InteractionComponents)
                {
                    if (interactionComponent.CanInteract(sender))
                    {
                        atLeastOneInteractionComponentAvailable = true;
                        break;
                    }
                }

                if (atLeastOneInteractionComponentAvailable)
                {
                    maxPriorityModule = module;
                }
            }

            if (maxPriorityModule != null)
            {
                // Every component of the chosen module is asked to Interact, and only those
                // returning true are tracked.
                foreach (IInteractionComponent interactionComponent in maxPriorityModule.InteractionComponents)
                {
                    if (interactionComponent.Interact(sender))
                    {
                        _currentInteractionStack.Add(interactionComponent);
                    }
                }

                // The stack is not cleared first, so components left from an earlier interaction
                // stay tracked alongside new ones; if the stack is still empty, _inInteraction
                // keeps its value.
                if (_currentInteractionStack.Count > 0)
                {
                    _inInteraction = true;
                }
            }
        }

        #endregion

        #region ITarget

        Vector3 ITarget.Position => transform.position;
        void ICreature.Target(bool isTargeted)
        {
            _selectionFrame?.SetActive(isTargeted);
        }

        /// <summary>
        /// The base creature supplies no command and returns null.
        /// </summary>
        public virtual Command GetInteractionCommand(IItemUser sender)
        {
            return null;
        }

        #endregion

        #region Interface IWorldObject

        AreaShape IWorldObject.Shape => Definition.AreaShape;

        void IWorldObject.PlaceTo(IContainer container, Transform parent, bool triggerVFX)
        {
            Container = container;

            if(TargetTile == null)
            {
                // The pivot sits an eighth of a unit back on X and Z from the container, and a
                // quarter of half the footprint is added back. For example, 2 by 2 bounds give a
                // size of (1, 0, 1) and a position of container.Position + (0.125, 0, 0.125).
                Vector3 pivot = container.Position - (new Vector3(0.5f / 4f, 0f, 0.5f / 4f));
                GridCoordinate bounds = Definition.AreaShape.Bounds;
                Vector3 size = new Vector3(bounds.x / 2f, 0f, bounds.z / 2f);
                Vector3 position = pivot + 0.25f * size;
                transform.position = position;
            }

            // worldPositionStays is true, so reparenting keeps the world position that was just
            // computed or that the creature already had.
            transform.SetParent(parent, true);
        }

        void IWorldObject.Release()
        {
            Container = null;
        }

        bool IWorldObject.HasAttachmentPoint(GridEntitiesCoordinate edgeCoordinate, EnumDirection direction)
        {
            return false;
        }

        #endregion

        #region Interface IMoving

        bool IMoving.Move(IContainer target)
        {
            return Move(target);
        }

        /// <summary>
        /// Returns false without changing any state when the agent is off the NavMesh or
        /// SetDestination fails. On success the creature leaves its old container and is placed in
        /// the target at once, before the agent arrives.
        /// </summary>
        protected virtual bool Move(IContainer target)
        {
            if (!_agent.isOnNavMesh)
            {
                return false;
            }
            bool moveSuccess = _agent.SetDestination(target.Position);
            if (moveSuccess)
            {
                TargetTile = target;
                Container?.Remove(this);
                target.Place(this);
            }

            return moveSuccess;
        }

        #endregion

        #region Interface IVisibilityToggle

        void IVisibilityToggle.SetVisible(bool visible)
        {
            // this != null uses Unity's overloaded equality, which is false for a destroyed
            // object, so calls on a destroyed creature do nothing.
            if (this != null && gameObject != null)
            {
                gameObject.SetActive(visible);
            }
        }

        #endregion

        GameObject IModuleOwner.gameObject => gameObject;

        protected virtual void OnMoving()
        {

        }

        #region Interactions

        /// <summary>
        /// Runs first in each Update. An empty stack forces _inInteraction to false; otherwise the
        /// interaction ends only once no tracked component is still running.
        /// </summary>
        protected void UpdateInteractions()
        {
            if (_currentInteractionStack.Count == 0)
            {
                _inInteraction = false;
                return;
            }

            bool atLeastOneInteractionInProgress = false;
            foreach (var interaction in _currentInteractionStack)
            {
                if (interaction.IsRunning())
                {
                    atLeastOneInteractionInProgress = true;
                    break;
                }
            }

            if (!atLeastOneInteractionInProgress)
            {
                FinishInteraction();
            }
        }

        protected virtual void FinishInteraction()
        {
            _currentInteractionStack.Clear();
            _inInteraction = false;
        }
        #endregion

        #region Modules

        /// <summary>
        /// The current module executes first and is dropped once it stops executing. The others are
        /// then tried in descending priority, and the loop breaks at the first whose priority does
        /// not exceed the current module's, so only a higher priority can take over. The first
        /// module whose Execute returns true becomes current.
        /// </summary>
        protected void UpdateModules()
        {
            object context = null;
            // The agent is enabled here on every frame, so disabling it elsewhere lasts only until
            // the next Update.
            _agent.enabled = true;

            _currentModule?.Execute(context);

            if (_currentModule && !_currentModule.IsExecuting)
            {
                _currentModule = null;
            }

            foreach (var module in _modules)
            {
                if (module == _currentModule || module.Priority < 0)
                    continue;
                if (!module.gameObject.activeSelf)
                    continue;
                if (_currentModule != null && _currentModule.Priority >= module.Priority)
                    break;

                if (module.Execute(context))
                {
                    _currentModule = module;
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears only this reference and does not remove the creature from the container.
        /// </summary>
        public void OnOccupiedTileCleanUp()
        {
            Container = null;
        }

        /// <summary>
        /// Null or empty keys are ignored instead of being passed to the Animator.
        /// </summary>
        public void TriggerAnimation(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            _animatorCtrl.SetTrigger(key);
        }
    }
}
