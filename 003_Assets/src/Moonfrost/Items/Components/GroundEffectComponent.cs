namespace Moonfrost.Items.Components
{
    using Moonfrost.WorldMap;
    using Moonfrost.WorldMap.Components;
    using UnityEngine;

    /// <summary>
    /// Base class for ItemComponents producing an effect upon a <typeparamref name="TTarget"/>.
    /// </summary>
    public abstract class GroundEffectComponent<TOwner, TTarget> : ItemComponent<TOwner, TTarget> where TOwner : BaseItem where TTarget : class, ITarget
    {
        [SerializeField,Tooltip("If true, attempted usage will fail when target tile contains an item")]
        protected bool m_requiresEmptyTile = true;

        [SerializeField,Tooltip("If true, attempted usage will fail when ground terrain is covered")]
        protected bool m_requiresTerrain = false;

        /// <summary>
        /// Called by interactor system to determine if this item component would be valid for this turn, according to its own conditions.
        /// </summary>
        protected abstract bool CanBeUsedOn(TTarget area);
        /// <summary>
        /// Called when triggering an item use successfully. Space, item is valid at this point.
        /// </summary>
        /// <param name="area"></param>
        protected abstract void ApplyOnTile(TTarget area);

        /// <summary>
        /// Targets that are not containers are rejected, since occupancy cannot be checked on them.
        /// </summary>
        public override bool CanBeUsed(IItemUser user, TTarget target)
        {
            // We need a container to check if there's anything occupying space.
            var container = target as IContainer;
            if (container == null)
            {
                return false;
            }

            // Are we allowing tiles with items on them, or just bare tiles?
            if (m_requiresEmptyTile && container.Content is not null)
            {
                return false;
            }

            if (m_requiresTerrain)
            {
                if (target is Space space)
                {
                    var terrainContent = space.GetAllFloor();
                    if (terrainContent != null)
                    {
                        // Returns on the first element, so this only tests whether any floor
                        // content exists.
                        foreach (var content in terrainContent)
                        {
                            return false;
                        }
                    }
                }
            }
            // Base conditions are checked first. The subclass's CanBeUsedOn runs only if they
            // pass.
            return base.CanBeUsed(user, target) && CanBeUsedOn(target);
        }

        public override bool IsUseValid(IItemUser user, TTarget target)
        {
            // Occupancy is checked again when the use is committed and the use is marked failed.
            // Here, unlike CanBeUsed, non-container targets pass.
            if(m_requiresEmptyTile)
            {
                var container = target as IContainer;
                if(container is not null && container.Content is not null) 
                {
                    _owner.MarkUseAsSuccessful(false);
                    return false;
                }
            }

            return base.IsUseValid(user, target);
        }

        protected override void Use(IItemUser user, TTarget target)
        {
            ApplyOnTile(target);
        }
    }
}
