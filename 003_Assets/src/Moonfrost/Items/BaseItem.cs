using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using CALVAREN.Items.Data;
using Moonfrost.Behaviour;
using Moonfrost.Items.Data;
using Moonfrost.Tags;
using Moonfrost.Items.Components;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace Moonfrost.Items
{
    /// <summary>
    /// Base for items. It gathers IItemComponents from its own GameObject as one set and from each
    /// direct child as further sets. Use and destruction then run through whichever set validates.
    /// </summary>
    public abstract class BaseItem : BaseThing, IModuleOwner, ITagContainer<PhysicalStateTag, PhysicalStateCollection>, IItemTagContainer, ITagContainer<ObjectTypeTag, ObjectTypeCollection>,
        ITagContainer<ItemMaterialTag, ItemMaterialCollection>, CameraService.IObjectOccluder
    {
        [NonSerialized] [ReadOnly] public string DefinitionId;

        [SerializeField] [HideInInspector] public ItemDataStorage.StorageType StorageType;

        protected string _guid;

        public ClientItemAccessor Definition { get; private set; }

        [field: SerializeField] public float UsageDuration { get; private set; }

        public string ID
        {
            get => _guid;
        }

        public bool IsDestructionScheduled { get; private set; }

        protected List<IItemComponent> _componentsSelf = new List<IItemComponent>();
        protected List<List<IItemComponent>> _componentsExt = new List<List<IItemComponent>>();
        private List<IItemComponent> _componentsInUse;
        private HashSet<IItemComponent> _usedComponents = new HashSet<IItemComponent>();

        [SerializeField]
        public float MaxCommandUsageDistance = -1f;

        [SerializeField] private string _animationKey;

        [SerializeField] private string _animationContinuousKey;

        [SerializeField] private string _idleAnimationKey;

        [SerializeField] protected BaseItemEvents _itemEvents = new BaseItemEvents();

        private DestroyItem _destroyItemAction = default(DestroyItem);

        public virtual void Initialise(ClientItemAccessor definition, DestroyItem destroyAction = null, string guid = null)
        {
            _destroyItemAction = destroyAction;
            // A null guid gets a fresh one; pass an existing guid to keep the same ID.
            _guid = guid == null ? Guid.NewGuid().ToString() : guid;
            Definition = definition;
            IsDestructionScheduled = false;
            // Cleared before refilling so calling Initialise again does not duplicate components.
            _componentsSelf?.Clear();
            _componentsSelf.AddRange(GetComponents<IItemComponent>());
            _componentsSelf.ForEach(x => x.Initialise());

            _componentsExt.Clear();
            // Only direct children are scanned. A child with no components adds no set.
            foreach (Transform t in transform)
            {
                var comps = t.GetComponents<IItemComponent>();
                if (comps.Length > 0)
                {
                    List<IItemComponent> compList = new List<IItemComponent>(comps);
                    _componentsExt.Add(compList);
                    compList.ForEach(x => x.Initialise());
                }
            }

            SetVisible(true);
            // Must come after Definition is assigned, because two of the tag collections read it.
            InitialiseTags();
        }

        private delegate bool ComponentPredicate(IItemComponent itemComponent, IItemUser user, [CanBeNull] ITarget target);

        private bool CheckComponentList(List<IItemComponent> itemComponentList, IItemUser user, [CanBeNull] ITarget posPrecise, ComponentPredicate validationPredicate)
        {
            // An empty set never validates, so an item with no components of its own falls through
            // to its child sets.
            if (itemComponentList.Count <= 0)
            {
                return false;
            }

            foreach (var comp in itemComponentList)
            {
                if (!validationPredicate(comp, user, posPrecise))
                {
                    return false;
                }
            }

            return true;
        }

        private bool ComponentsHaveValidTargetedUsage(List<IItemComponent> componentList, ITarget posPrecise)
        {
            if (posPrecise == null)
            {
                foreach (var comp in componentList)
                {
                    if (comp.TargetedUsageCall)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public delegate bool DestroyItem(BaseItem item);

        public virtual Character.Actions.Commands.Command GetUsageCommand<T>([CanBeNull] IItemUser user, T target)
            where T : ITarget
        {
            if (!CanBeUsed(user, target))
            {
                return null;
            }

            return new Character.Actions.Commands.UseCommand(target, this);
        }

        private ComponentPredicate _canBeUsedPredicate;

        /// <summary>
        /// Cached so repeated checks do not allocate a new delegate each call.
        /// </summary>
        private ComponentPredicate GetCanComponentBeUsedPredicate()
        {
            if (_canBeUsedPredicate == null)
            {
                _canBeUsedPredicate = (itemComponent, user, target) => itemComponent.CanBeUsed(user, target);
            }

            return _canBeUsedPredicate;
        }

        private bool ValidateComponents([CanBeNull] IItemUser user, [CanBeNull] ITarget posPrecise, ComponentPredicate validationPredicate)
        {
            // Reset first so a failed check leaves no stale set for Use.
            _componentsInUse = null;
            if (IsDestructionScheduled)
            {
                return false;
            }

            // The item's own set wins. Otherwise the first child set, in child order, whose every
            // component passes is chosen; only one set is ever used.
            if (CheckComponentList(_componentsSelf, user, posPrecise, validationPredicate))
            {
                _componentsInUse = _componentsSelf;
            }
            else
            {
                foreach (var listComp in _componentsExt)
                {
                    if (CheckComponentList(listComp, user, posPrecise, validationPredicate))
                    {
                        _componentsInUse = listComp;
                        break;
                    }
                }
            }

            return _componentsInUse != null;
        }


        private ComponentPredicate _preUseValidationPredicate;

        private ComponentPredicate GetComponentIsUseValidPredicate()
        {
            if (_preUseValidationPredicate == null)
            {
                _preUseValidationPredicate = (itemComponent, user, target) =>
                    itemComponent.IsUseValid(user, target);
            }

            return _preUseValidationPredicate;
        }

        /// <summary>
        /// Both CanBeUsed and IsUseValid overwrite _componentsInUse, so whichever ran last decides
        /// what Use runs.
        /// </summary>
        public bool CanBeUsed([CanBeNull] IItemUser user, [CanBeNull] ITarget posPrecise)
        {
            return ValidateComponents(user, posPrecise, GetCanComponentBeUsedPredicate());
        }

        public virtual bool IsUseValid(IItemUser user, ITarget target)
        {
            return ValidateComponents(user, target, GetComponentIsUseValidPredicate());
        }

        public void OnUsePrevented()
        {
            _itemEvents.OnUsePrevented.Invoke();
        }

        /// <summary>
        /// PreUse reaches every component, not only the validated set.
        /// </summary>
        public virtual void PreUse([CanBeNull] IItemUser user)
        {
            if (_componentsSelf != null)
            {
                foreach (var slfComp in _componentsSelf)
                {
                    slfComp.PreUse(user);
                }
            }

            foreach (var list in _componentsExt)
            {
                foreach (var cmp in list)
                {
                    cmp.PreUse(user);
                }
            }
        }


        public virtual bool Use<T>([CanBeNull] IItemUser user, T target) where T : ITarget
        {
            if (IsDestructionScheduled)
            {
                return false;
            }

            // Requires a prior CanBeUsed or IsUseValid that returned true; otherwise
            // _componentsInUse is null here.
            _componentsInUse.ForEach(x =>
            {
                x.UseAction.Invoke(user, target);
                // A HashSet, so a component used several times before PostUse gets one PostUse
                // call.
                _usedComponents.Add(x);
            });


            return true;
        }

        public virtual void PostUse()
        {
            if (_usedComponents == null)
            {
                return;
            }

            foreach (var comp in _usedComponents)
            {
                comp.PostUse();
            }

            PostUseSFX();
            // Cleared so the next use cycle starts empty.
            _usedComponents.Clear();
        }

        protected virtual void PostUseSFX()
        {
            _itemEvents.OnUseStartedSuccessful?.Invoke();
        }

        public virtual void OnUseFinished<T>([CanBeNull] IItemUser user, T posPrecise) where T : ITarget
        {
            _itemEvents.OnUseFinished.Invoke();
        }

        /// <summary>
        /// The item's own components are searched before child sets, and the first match wins.
        /// </summary>
        public T GetItemComponent<T>() where T : class, IItemComponent
        {
            T component = GetItemComponent<T>(_componentsSelf);

            if (component != null)
            {
                return component;
            }

            foreach (var compList in _componentsExt)
            {
                component = GetItemComponent<T>(compList);
                if (component != null)
                {
                    return component;
                }
            }

            return default(T);
        }

        private T GetItemComponent<T>(List<IItemComponent> itemComponents) where T : class, IItemComponent
        {
            T component = default(T);
            // FindIndex is used only for its early stop; the match is captured by the lambda.
            itemComponents.FindIndex(x =>
            {
                if (x is T newComponent)
                {
                    component = newComponent;
                    return true;
                }

                return false;
            });


            return component;
        }

        public virtual string GetPlayerAnimationKey()
        {
            return _animationKey;
        }

        public virtual string GetPlayerContinousKey()
        {
            return _animationContinuousKey;
        }

        public string GetPlayerIdleAnimationKey()
        {
            return _idleAnimationKey;
        }

        public virtual void MarkUseAsSuccessful(bool successful)
        {
        }

        public virtual bool GetUseResult()
        {
            return true;
        }

        public virtual void MarkAsBroken()
        {
        }

        protected bool _isLooping;

        public virtual void MarkAsLooped()
        {
            _isLooping = true;
        }

        public virtual bool IsBroken()
        {
            return false;
        }

        public void Destroy(DestructionParameters destructionParameters = default(DestructionParameters))
        {
            var destroyDelay = destructionParameters.DestructionDelay;
            // Only the first call acts; later calls return without rescheduling.
            if (IsDestructionScheduled)
            {
                return;
            }

            IsDestructionScheduled = true;
            OnDestroyCalled(destructionParameters);

            // A zero or negative delay tears down components and the object within this call.
            if (destroyDelay > 0)
            {
                StartCoroutine(CoDestroy(destructionParameters));
            }
            else
            {
                DestroyComponents(destructionParameters);
                DestroyAutomated();
            }
        }

        public void DestroyAutomated()
        {
            // A callback returning true has taken ownership of the object. Otherwise an
            // Addressables instance is released, and only anything else falls through to a Unity
            // destroy.
            if (_destroyItemAction != null && _destroyItemAction.Invoke(this))
            {
                return;
            }

            if (Addressables.ReleaseInstance(gameObject))
            {
                return;
            }

            // Destroy cannot be used outside play mode, so edit mode needs DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(gameObject);
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        IEnumerator CoDestroy(DestructionParameters destructionParameters)
        {
            float delay = destructionParameters.ComponentOnDestroyDelay;

            // Components are torn down after ComponentOnDestroyDelay, and the object after the
            // rest of DestructionDelay. With 2 and 0.5, components go at 0.5 s and the object at 2
            // s. If the component delay is the larger one, the object goes in the same frame as
            // the components.
            while ((delay -= Time.deltaTime) > 0)
            {
                yield return null;
            }

            DestroyComponents(destructionParameters);
            delay = destructionParameters.DestructionDelay - destructionParameters.ComponentOnDestroyDelay;
            while ((delay -= Time.deltaTime) > 0)
            {
                yield return null;
            }

            DestroyAutomated();
        }

        private void DestroyComponents(DestructionParameters destructionParameters)
        {
            _componentsSelf.ForEach(x => { x.OnDestroyed(destructionParameters); });
            _componentsExt.ForEach(l => l.ForEach(c => { c.OnDestroyed(destructionParameters); }));
        }

        protected virtual void OnDestroyCalled(DestructionParameters destructionParameters)
        {
        }

        #region Tags

        PhysicalStateCollection ITagContainer<PhysicalStateTag, PhysicalStateCollection>.Tags => _physicalStates;

        ObjectTypeCollection ITagContainer<ObjectTypeTag, ObjectTypeCollection>.Tags => _objectTypeTags;

        protected PhysicalStateCollection _physicalStates;

        protected ObjectTypeCollection _objectTypeTags;

        ItemMaterialCollection ITagContainer<ItemMaterialTag, ItemMaterialCollection>.Tags => _itemMaterialTags;

        protected ItemMaterialCollection _itemMaterialTags;

        #endregion Tags

        public virtual void InitialiseTags()
        {
            _physicalStates = new PhysicalStateCollection(this);
            // Object-type and material tags are derived from Definition, so it must be set first.
            _objectTypeTags = new ObjectTypeCollection(Definition);
            _itemMaterialTags = new ItemMaterialCollection(Definition);
        }

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }

        public override string ToString()
        {
            return "[BaseItem] " + name + " at: " + LegacyTools.GetPath(transform);
        }

        GameObject IModuleOwner.gameObject => gameObject;
    }
}
