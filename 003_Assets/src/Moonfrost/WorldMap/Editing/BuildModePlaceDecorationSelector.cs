/*
 * Moves a preview of a static item with the cursor, reports the map container it would go into,
 * and outlines the placement surfaces of the item under the cursor. SetSelectedItem takes the
 * preview and chooses the raycast mask: wall-priority for items that attach to vertical surfaces,
 * ground-priority otherwise. Each frame, Update raycasts with that mask, asks the map for a
 * container at the adjusted hit point, and flags placeability on the preview. It then snaps the
 * preview to the container and redraws the surface outlines. Outline objects come from a pool
 * whose prefab loads asynchronously after Initialize, so no outlines appear before the load
 * finishes.
 */
using Cysharp.Threading.Tasks;
using CALVAREN;
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.CameraService;
using Moonfrost.Items;
using Moonfrost.Services;
using Moonfrost.Services.Gameplay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Pool;

namespace Moonfrost.WorldMap.Editing
{
    public class BuildModePlaceDecorationSelector : MonoBehaviour, IItemPlacementAreaSelector
    {
        private LayerMask _wallPriorityPlacementMask;
        private LayerMask _groundPriorityPlacementMask;

        /// <summary>
        /// Mask Update raycasts with; SetSelectedItem switches it between the two priority masks.
        /// </summary>
        private LayerMask _activePlacementMask;

        public StaticItem StaticItemPreview { get; private set; }
        private Map _map;

        /// <summary>
        /// Set by Update whenever it reaches FindSpaceAt, including to null; a frame where the
        /// cursor lookup fails leaves the previous value.
        /// </summary>
        private IContainer _selectedContainer;

        private BuildModeConfig _buildConfig;

        private MapEditorSelectorOptions _selectorOptions;
        private BuildModeHeightControls _buildModeHeightControls;

        private GameObject _surfacePrefab;
        private IObjectPool<GameObject> _surfaceGridsPool;
        /// <summary>
        /// Outline objects currently shown, one per surface grid of the hovered item in order;
        /// ProcessItemSurfaces reuses them by index and only takes new ones from the pool for extra
        /// grids.
        /// </summary>
        private List<GameObject> _surfaceGridsInUse = new();

        private CameraSystem _cameraSystem;

        private void Awake()
        {
            _cameraSystem = ServiceLocator.Active.Get<CameraSystem>();
        }

        private void OnDestroy()
        {
            // Outside play mode nothing is torn down.
            if (!Application.isPlaying)
                return;

            if (StaticItemPreview != null)
            {
                Destroy(StaticItemPreview.gameObject);
                StaticItemPreview = null;
            }
            // Releases the surface prefab that LoadSurfaces loaded.
            _buildConfig.SurfacePlane.ReleaseAsset();
        }

        public void Initialize(LayerMask groundPriorityPlacementMask, LayerMask wallPriorityPlacementMask, Map map, BuildModeConfig config, BuildModeHeightControls buildModeHeightControls, MapEditorSelectorOptions selectorOptions)
        {
            _map = map;

            _groundPriorityPlacementMask = groundPriorityPlacementMask;
            _wallPriorityPlacementMask = wallPriorityPlacementMask;
            _activePlacementMask = _groundPriorityPlacementMask;
            _buildConfig = config;
            _selectorOptions = selectorOptions;
            _buildModeHeightControls = buildModeHeightControls;

            // Getting an object activates it and releasing deactivates it; collection checks are
            // on, with default capacity 10 and at most 10000 kept in the pool.
            _surfaceGridsPool = new ObjectPool<GameObject>(InstantiateSurfaceGrid, OnGetSurfaceGridFromPool, OnReleaseSurfaceGridToPool, null, true, 10, 10000);

            // Not awaited: Initialize returns before _surfacePrefab is set.
            LoadSurfaces().Forget();
        }

        async UniTaskVoid LoadSurfaces()
        {
            _surfacePrefab = await _buildConfig.SurfacePlane.LoadAssetAsync();
        }

        public void SetSelectedItem(StaticItem previewItemGo)
        {
            if (StaticItemPreview != null)
            {
                // A preview with no container is a free object that gets destroyed here; one
                // already in a container stays in the world and only has its occluder highlight
                // switched off.
                if (StaticItemPreview.Container == null)
                {
                    Destroy(StaticItemPreview.gameObject);
                }
                else
                {
                    StaticItemPreview.Puppet.UpdateSelectedOccluder(false, false, false, false, false);
                }

                StaticItemPreview = null;
            }

            if (previewItemGo != null)
            {
                StaticItemPreview = previewItemGo;
                // Only free previews get the save-hiding flags and the Ignore Raycast layer; items
                // already in a container keep their flags and layer.
                if (StaticItemPreview.Container == null)
                {
                    //prevent save
                    StaticItemPreview.gameObject.hideFlags = HideFlags.HideAndDontSave;
                    LegacyTools.SetLayerRecursively(StaticItemPreview.gameObject, LayerMask.NameToLayer("Ignore Raycast"));
                }
                if (StaticItemPreview.Shape.IsAttachableToVerticalSurface())
                {
                    _activePlacementMask = _wallPriorityPlacementMask;
                }
                else
                {
                    _activePlacementMask = _groundPriorityPlacementMask;
                }
            }
            else
            {
                // With no preview, passing null releases every outline still shown.
                ProcessItemSurfaces(null);
            }

            // The Unity object-to-bool conversion makes this object active only while a preview is
            // held.
            this.gameObject?.SetActive(StaticItemPreview);
        }

        public IContainer GetSelectedContainer()
        {
            return _selectedContainer;
        }

        private void Update()
        {
            if (StaticItemPreview == null)
                return;

            // On a miss the preview is hidden, but the outlines and _selectedContainer keep their
            // last state.
            if (!BuildModeSelectorHelper.TryGetCursorWorldPos(_cameraSystem.Targeting, _selectorOptions, _activePlacementMask, out Vector3 worldPos, out Vector3 hitNormal, out RaycastHit hitInfo))
            {
                StaticItemPreview.gameObject.SetActive(false);
                return;
            }

            var shape = StaticItemPreview.Shape;

            worldPos = AdjustHitPos(worldPos, hitNormal, shape);
            // The lookup is made facing EAST; the preview's own rotation is not passed.
            _selectedContainer = _map.FindSpaceAt(worldPos, shape, EnumDirection.EAST);

            // Without a container the preview stays where the previous frame left it.
            if (_selectedContainer == null)
                return;

            bool isPlaceable = _selectedContainer.CanAcceptShape(shape);
            // Either check is enough: a container that fits the shape, or one where
            // Hacks.CanPlaceItemOverPlant returns true.
            isPlaceable |= Hacks.CanPlaceItemOverPlant(_selectedContainer);

            StaticItemPreview.Puppet.UpdateIsPlaceable(isPlaceable);

            if (isPlaceable)
            {
                Debug.DrawLine(worldPos, worldPos + Vector3.up * 2f, Color.blue);
            }

            StaticItemPreview.gameObject.SetActive(true);
            // The position comes from the container rather than the raw hit, so the preview snaps
            // to the grid.
            var positon = MapItemHelper.GetPreviewItemPlacementPos(shape, _selectedContainer.Position);
            StaticItemPreview.transform.position = positon;

            // The StaticItem search starts at the hit collider's parent and goes up; a missing
            // collider or parent yields null, which clears the outlines.
            ProcessItemSurfaces(hitInfo.collider?.transform.parent?.gameObject?.GetComponentInParent<StaticItem> ());
            _buildModeHeightControls.SetVisibilityPosition(worldPos);
        }

        private void ProcessItemSurfaces(StaticItem item)
        {
            // Before LoadSurfaces finishes nothing is drawn, and the pool could not create objects
            // anyway.
            if (_surfacePrefab == null)
                return;

            int surfaceCount = 0;
            // An item with no SurfaceDefinition leaves surfaceCount at 0, so every outline in use
            // is released below.
            if (item != null && item.SurfaceDefinition != null)
            {
                EnumRotation rotation = item.Rotation;

                var originalShape = item.Definition.AreaShape;
                var shapeAfterRotation = originalShape.Rotate(rotation);

                // Pivot from the unrotated bounds and the item's rotation; each surface grid is
                // rotated around it.
                var pivotCoord = InfoDirection.GetBoundsRotationPivot(originalShape.Bounds, rotation);

                foreach (var surfaceGrid in item.SurfaceDefinition.SurfaceGrids)
                {
                    GameObject surfaceGo;
                    // Reuse the outline at this index if there is one; otherwise take one from the
                    // pool and record it.
                    if (surfaceCount >= _surfaceGridsInUse.Count)
                    {
                        surfaceGo = _surfaceGridsPool.Get();
                        _surfaceGridsInUse.Add(surfaceGo);
                    }
                    else
                    {
                        surfaceGo = _surfaceGridsInUse[surfaceCount];
                    }

                    var itemPosition = item.transform.position;

                    var newSurface = surfaceGrid.Rotate(rotation, pivotCoord);

                    var surfaceMin = newSurface.MinCoordinate;
                    var surfaceMax = newSurface.MaxCoordinate;

                    var shapeBounds = shapeAfterRotation.Bounds;
                    // Half the rotated footprint in world units with y at 0; bounds 2 by 4 give
                    // (1, 0, 2) times SIZE_ENTITY_GRID_XZ. Subtracting it from the item's position
                    // gives the footprint's corner, which treats the item's position as the
                    // footprint's centre.
                    var boundsCenter = new Vector3(shapeBounds.x * MapTransforms.SIZE_ENTITY_GRID_XZ, 0, shapeBounds.z * MapTransforms.SIZE_ENTITY_GRID_XZ) / 2f;
                    var shapeScaledToWorld = itemPosition - boundsCenter;

                    // World positions of the rotated surface's minimum and maximum grid corners,
                    // measured from that footprint corner.
                    Vector3 posMin = shapeScaledToWorld + new Vector3(surfaceMin.x * MapTransforms.SIZE_ENTITY_GRID_XZ, surfaceMin.y * MapTransforms.SIZE_ENTITY_GRID_Y, surfaceMin.z * MapTransforms.SIZE_ENTITY_GRID_XZ);
                    Vector3 posMin2 = shapeScaledToWorld + new Vector3(surfaceMax.x * MapTransforms.SIZE_ENTITY_GRID_XZ, surfaceMax.y * MapTransforms.SIZE_ENTITY_GRID_Y, surfaceMax.z * MapTransforms.SIZE_ENTITY_GRID_XZ);

                    // No listed directions, or NONE listed first, means a horizontal surface;
                    // otherwise only the first direction is used, converted with the item's
                    // rotation.
                    EnumDirection localDir = surfaceGrid.ValidAttachmentDirections.Length == 0 || surfaceGrid.ValidAttachmentDirections[0] == EnumDirection.NONE ? EnumDirection.NONE : InfoDirection.GetDirCardinalBeforeRot(surfaceGrid.ValidAttachmentDirections[0], rotation);

                    // Each world extent is multiplied by this to get localScale, so a 2-unit side
                    // becomes 0.2; y scale stays 1.
                    const float sizeY = 0.1f;
                    if (localDir == EnumDirection.NONE)
                    {
                        // Flattening both corners to the lower one's height gives a horizontal
                        // outline centred between them.
                        posMin2.y = posMin.y;
                        surfaceGo.transform.rotation = Quaternion.identity;
                        surfaceGo.transform.position = (posMin2 + posMin) / 2f;
                        surfaceGo.transform.localScale = new Vector3(Mathf.Abs(posMin.x - posMin2.x) * sizeY, 1f, Mathf.Abs(posMin.z - posMin2.z) * sizeY);
                    }
                    else if (localDir == EnumDirection.SOUTH)
                    {
                        // Vertical outlines collapse one horizontal axis onto one corner: SOUTH
                        // keeps max x, NORTH min x, EAST min z and WEST max z. Each uses its own
                        // fixed rotation, with scale taken from the height and the other
                        // horizontal extent.
                        posMin.x = posMin2.x;
                        surfaceGo.transform.rotation = Quaternion.Euler(0, 0, 90);
                        surfaceGo.transform.position = (posMin2 + posMin) / 2f;
                        surfaceGo.transform.localScale = new Vector3(Mathf.Abs(posMin.y - posMin2.y) * sizeY, 1f, Mathf.Abs(posMin.z - posMin2.z) * sizeY);
                    }
                    else if (localDir == EnumDirection.NORTH)
                    {
                        posMin2.x = posMin.x;
                        surfaceGo.transform.rotation = Quaternion.Euler(0, 0, -90);
                        surfaceGo.transform.position = (posMin2 + posMin) / 2f;
                        surfaceGo.transform.localScale = new Vector3(Mathf.Abs(posMin.y - posMin2.y) * sizeY, 1f, Mathf.Abs(posMin.z - posMin2.z) * sizeY);
                    }
                    else if (localDir == EnumDirection.EAST)
                    {
                        posMin2.z = posMin.z;
                        surfaceGo.transform.rotation = Quaternion.Euler(0, 90, 90);
                        surfaceGo.transform.position = (posMin2 + posMin) / 2f;
                        surfaceGo.transform.localScale = new Vector3(Mathf.Abs(posMin.y - posMin2.y) * sizeY, 1f, Mathf.Abs(posMin.x - posMin2.x) * sizeY);
                    }
                    else if (localDir == EnumDirection.WEST)
                    {
                        posMin.z = posMin2.z;
                        surfaceGo.transform.rotation = Quaternion.Euler(0, 90, -90);
                        surfaceGo.transform.position = (posMin2 + posMin) / 2f;
                        surfaceGo.transform.localScale = new Vector3(Mathf.Abs(posMin.y - posMin2.y) * sizeY, 1f, Mathf.Abs(posMin.x - posMin2.x) * sizeY);
                    }
                    // Any other direction leaves this outline with its previous transform, but it
                    // still counts as used.
                    surfaceCount++;
                }
            }
            //release any unused surfaces
            if (surfaceCount < _surfaceGridsInUse.Count)
            {
                // Outlines past this call's count go back to the pool, which deactivates them, and
                // leave the list, so the next call reuses indices from 0.
                for (int i = surfaceCount; i < _surfaceGridsInUse.Count; i++)
                {
                    _surfaceGridsPool.Release(_surfaceGridsInUse[i]);
                }
                _surfaceGridsInUse.RemoveRange(surfaceCount, _surfaceGridsInUse.Count - surfaceCount);
            }
        }

        /// <summary>
        /// A hit face pointing toward negative x or z shifts the point by the whole footprint on
        /// that axis: bounds.x = 3 with normal (-1,0,0) moves x back by 3 * SIZE_ENTITY_GRID_XZ.
        /// Zero or positive normals change nothing.
        /// </summary>
        private Vector3 AdjustHitPos(Vector3 hitPos, Vector3 hitNormal, AreaShape shape)
        {
            //adjust from corner position to center
            if (hitNormal.x < 0)
            {
                hitPos.x -= shape.Bounds.x * MapTransforms.SIZE_ENTITY_GRID_XZ;
            }
            if (hitNormal.z < 0)
            {
                hitPos.z -= shape.Bounds.z * MapTransforms.SIZE_ENTITY_GRID_XZ;
            }

            return hitPos;
        }

        private GameObject InstantiateSurfaceGrid()
        {
            // Called by the pool and depends on LoadSurfaces having set _surfacePrefab.
            return Instantiate(_surfacePrefab);
        }

        private void OnGetSurfaceGridFromPool(GameObject gameObject)
        {
            gameObject.SetActive(true);
        }

        private void OnReleaseSurfaceGridToPool(GameObject gameObject)
        {
            gameObject.SetActive(false);
        }
    }
}
