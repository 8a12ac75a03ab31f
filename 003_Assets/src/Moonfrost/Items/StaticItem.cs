/*
 * An item fixed to a grid container in the world. It tracks the container it sits in, its rotation
 * and the area shape that rotation gives, and it moves onto the grid when placed. Damage
 * reception, surface entity and nav mesh obstacle components on the object or its children are
 * cached once, and the obstacle is active only while the item is placed. Pickup and Release detach
 * the item from its container, and destruction also detaches it if it is still placed. Rotation
 * changes are passed on to the surface entity and the puppet.
 */
using Moonfrost.Common.ObjectPooling;
using UnityEngine;
using UnityEngine.Serialization;
using Cysharp.Threading.Tasks;
using Moonfrost.Items.Components;
using Moonfrost.Items.Data;
using CALVAREN.Items.Data;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.Items
{
    [SelectionBase]
    public class StaticItem : BaseItem, IWorldObject, CALVAREN.Serialisation.IModelSerializable<DataStaticItem>, IDamageable, IStaticItemTagContainer
    {
        private CALVAREN.EnumRotation m_currentRotation;
        /// <summary>
        /// Cached rotated copy of the definition's shape, set only by SetRotation and read for any
        /// rotation other than Angle_0.
        /// </summary>
        private CALVAREN.WorldMap.AreaShape _rotatedAreaShape;

        private DamageReceptionComponent _damageReceptionComponent;
        private SurfaceEntityComponent _surfaceEntityComponent;
        private UnityEngine.AI.NavMeshObstacle _navMeshObstacle;
        
        /// <summary>
        /// Lets InitDependencies do its work once, whichever of Awake or PlaceTo calls it first.
        /// </summary>
        private bool _initialized = false;

        public IContainer Container { get; private set; }
        public CALVAREN.WorldMap.AreaShape Shape => GetAreaShape();

        Vector3 ITarget.Position => transform.position;

        protected DecorationsCategoryCollection _decorationsCategoryCollection;

        public CALVAREN.EnumRotation Rotation => m_currentRotation;

        public CALVAREN.Items.Data.SurfaceEntityDefinition SurfaceDefinition =>
            _surfaceEntityComponent ==null ? null : _surfaceEntityComponent.Definition;

        public DamageReceptionComponent DamageReceptionComponent => _damageReceptionComponent;

        protected override void Awake()
        {
            base.Awake();
            InitDependencies();
        }

        private void InitDependencies()
        {
            if (_initialized) return;

            // Each component is looked for on this object first, then in its children.
            _damageReceptionComponent = GetComponent<DamageReceptionComponent>();
            if(_damageReceptionComponent == null)
                _damageReceptionComponent = GetComponentInChildren<DamageReceptionComponent>();

            _surfaceEntityComponent = GetComponent<SurfaceEntityComponent>();
            if(_surfaceEntityComponent == null)
                _surfaceEntityComponent = GetComponentInChildren<SurfaceEntityComponent>();

            _navMeshObstacle = GetComponentInChildren<UnityEngine.AI.NavMeshObstacle>();
            // The obstacle stays off until PlaceTo, so an unplaced item does not act as a nav mesh
            // obstacle.
            if(_navMeshObstacle != null)
            {
                _navMeshObstacle?.gameObject.SetActive(false);
            }
            
            _initialized = true;
        }

        public void PlaceTo(IContainer container, Transform parent, bool triggerVFX)
        {
            InitDependencies();

            Container = container;

            // The position comes from Shape, which depends on the current rotation, so a rotation
            // set before this call shapes the placement.
            Vector3 positionToSpawn = MapItemHelper.GetEntityGridItemPosition(Shape, container.Position);
            transform.position = positionToSpawn;
            // With worldPositionStays set to true, the grid position just computed is kept while
            // the item is reparented.
            transform.SetParent(parent, true);
            _navMeshObstacle?.gameObject.SetActive(true);
            
            // The VFX plays only when requested and when the VFX system exists; the call is not
            // awaited.
            if (triggerVFX && VFX.VFXSystemInitializer.system != null)
                VFX.VFXSystemInitializer.system.PlayItemPlaceDown(container.Position, Quaternion.identity).Forget();
            
            if (Puppet)
            {
                Puppet.SetupOn(container);
            }
        }

        public bool HasAttachmentPoint(GridEntitiesCoordinate edgeCoordinate, CALVAREN.EnumDirection attachmentDirection)
        {
            if (_surfaceEntityComponent == null)
                return false;

            // Converts the world edge coordinate into one relative to the container, so the item
            // must already be placed for this call.
            var localCoordinate = edgeCoordinate - Container.Coordinates;
            // The surface component receives the unrotated shape together with the current
            // rotation.
            return _surfaceEntityComponent.HasAttachmentPoint(localCoordinate, attachmentDirection, 
                m_currentRotation, GetNonRotatedAreaShape());
        }

        public void SetRotation(CALVAREN.EnumRotation rotation)
        {
            // Setting the same rotation again returns early, so the cached shape is not rebuilt.
            if (m_currentRotation == rotation)
                return;

            m_currentRotation = rotation;
            _rotatedAreaShape = Definition.AreaShape.Rotate(rotation);

            if (_surfaceEntityComponent != null)
                _surfaceEntityComponent.SetRotation(rotation, Definition.AreaShape);

            if (Puppet)
            {
                Puppet.SetRotation(rotation);
            }
        }

        public void Release()
        {
            // Detaches the item from its container first, then destroys it with default
            // parameters.
            Pickup();
            Destroy(default);
        }

        public void Pickup()
        {
            _navMeshObstacle?.gameObject.SetActive(false);
            // When the item is not placed, this only turns off the obstacle.
            if (Container != null)
            {
                Container.Remove(this);
                Container = null;
            }
        }

        protected override void OnDestroyCalled(DestructionParameters destructionParameters)
        {
            base.OnDestroyCalled(destructionParameters);

            // If destruction happens while the item is still placed, it is also detached from its
            // container.
            if (Container != null)
            {
                Release();
            }

            if (Puppet) // hide any visible indicators for puppet
            {
                Puppet.OnRemovedFromTile();
            }
        }
        
        private CALVAREN.WorldMap.AreaShape GetNonRotatedAreaShape()
        {
            return Definition.AreaShape;
        }

        private CALVAREN.WorldMap.AreaShape GetAreaShape()
        {
            // Angle_0 uses the definition's shape directly; other rotations use the shape cached
            // by SetRotation.
            if (m_currentRotation == CALVAREN.EnumRotation.Angle_0)
            {
                return Definition.AreaShape;
            }
            return _rotatedAreaShape;
        }

        DecorationsCategoryCollection ITagContainer<DecorationsCategoryTag, DecorationsCategoryCollection>.Tags =>
            _decorationsCategoryCollection;

        public override void InitialiseTags()
        {
            base.InitialiseTags();
            // Decoration categories are rebuilt from the definition after the base tags are set
            // up.
            _decorationsCategoryCollection = new DecorationsCategoryCollection(Definition);
        }

        #region Serialisation

        public DataStaticItem GetSerializableModel()
        {
            // Saves the guid, the definition id, the world position and the rotation.
            return new DataStaticItem(_guid, Definition.Id, transform.position, m_currentRotation);
        }

        public string SerializeJSON()
        {
            return JsonUtility.ToJson(GetSerializableModel());
        }

        public void DeserializeFromModel(DataStaticItem model)
        {
            // Static items are spawned rather than restored; this only logs an error with the item
            // id.
            Debug.LogError(model.itemId + " -- Static Item cannot be deserialized, Consider spawning it instead.");
        }

        #endregion

    }
}
