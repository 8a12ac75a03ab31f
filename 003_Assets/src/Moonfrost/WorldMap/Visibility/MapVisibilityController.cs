/*
 * Combines the registered MapVisibilityComponents and pushes the result onto every terrain visual,
 * wall, item, plant, door, floor tile and doodad of the map. Registering, removing or any change
 * event from a component triggers a full pass over all of these. For bool checks, an object is
 * shown only if every component allows it. Walls instead take the largest VisibilityState value
 * any component returns.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Items;
using Moonfrost.WorldMap.Components;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;

namespace Moonfrost.WorldMap.Visibility
{
    public class MapVisibilityController
    {
        private Map _map;
        /// <summary>
        /// Order of registration does not change the result, since both the AND and the max are
        /// order-independent. Registering the same component twice adds it and its event handler
        /// twice, so each of its changes runs the update twice.
        /// </summary>
        private List<MapVisibilityComponent> _components = new List<MapVisibilityComponent>();

        public MapVisibilityController(Map map)
        {
            _map = map;
        }
        
        /// <summary>
        /// The immediate update applies the new component's rules without waiting for its first
        /// change event.
        /// </summary>
        public void RegisterComponent(MapVisibilityComponent component)
        {
            _components.Add(component);
            component.OnComponentChanged += OnComponentChanged;
            
            UpdateVisibility();
        }

        public void RemoveComponent(MapVisibilityComponent component)
        {
            // Unsubscribing first means the removed component can no longer trigger updates; the
            // update that follows recomputes without it.
            component.OnComponentChanged -= OnComponentChanged;
            _components.Remove(component);
            
            UpdateVisibility();
        }

        /// <summary>
        /// Recomputes visibility for the whole map on each call, with no per-object caching; its
        /// cost grows with the number of objects.
        /// </summary>
        private void UpdateVisibility()
        {
            //Terrain
            foreach (TileTerrainVisual tileTerrainVisual in _map.GridTerrainVisual)
            {
                bool visible = CheckVisibility(tileTerrainVisual);
                // Terrain visuals without a puppet are skipped by the null-conditional call.
                tileTerrainVisual.Puppet?.SetVisible(visible);
            }
            
            //Walls
            foreach (WallItem wallItem in _map.Walls.GetAllWallItems())
            {
                WallItem.VisibilityState visible = CheckWallVisibility(wallItem);
                // The state is stored under the BuildModeOcclusion priority, while floors further
                // down use BuildingOcclusion.
                wallItem.SetVisibilityState(visible, WallItem.VisibilityPriority.BuildModeOcclusion);
            }

            //Items
            foreach (StaticItem item in _map.Entities.ItemEntities.Instances)
            {
                bool visible = CheckVisibility(item);
                item.SetVisible(visible);
            }
            
            foreach (Plant plant in _map.Entities.PlantEntities.Instances)
            {
                bool visible = CheckVisibility(plant);
                plant.SetVisible(visible);
            }
            
            foreach (DoorItem door in _map.Entities.DoorEntities.Instances)
            {
                bool visible = CheckVisibility(door);
                door.SetVisible(visible);
            }

            //Floors
            foreach (FloorTileComponent floorTile in _map.Floor.GetAllFloorTileComponents())
            {
                bool visible = CheckVisibility(floorTile);
                floorTile.SetVisibilityState(visible, FloorTileComponent.VisibilityPriority.BuildingOcclusion);
            }
            
            //Doodads
            foreach (Doodad doodad in _map.Doodads.GetDoodads())
            {
                bool visible = CheckVisibility(doodad);
                doodad.SetVisible(visible);
            }
        }

        /// <summary>
        /// Starts from Full, so with no components the result is Full, and the result is never
        /// below Full's numeric value. Each component's state is merged with Math.Max on the enum's
        /// underlying ints.
        /// </summary>
        public WallItem.VisibilityState CheckWallVisibility(WallItem wallItem)
        {
            WallItem.VisibilityState wallVisibility = WallItem.VisibilityState.Full;
            
            //accumulate all visibility states, the highest state will apply
            foreach (MapVisibilityComponent component in _components)
            {
                WallItem.VisibilityState shouldRender = component.IsVisible(wallItem);

                wallVisibility = (WallItem.VisibilityState)Math.Max((int)wallVisibility, (int)shouldRender);
            }
            
            //get the result of all rendering
            return wallVisibility;
        }

        /// <summary>
        /// Returns false at the first component that hides the tile. With no components registered,
        /// every tile is visible.
        /// </summary>
        private bool CheckVisibility(TileEntities tile)
        {
            foreach (MapVisibilityComponent component in _components)
            {
                bool isVisible = component.IsVisible(tile);
                if (!isVisible)
                {
                    return false;
                }
            }

            return true;
        }

        private bool CheckVisibility(StaticItem item)
        {
            foreach (MapVisibilityComponent component in _components)
            {
                bool isVisible = component.IsVisible(item);
                if (!isVisible)
                {
                    return false;
                }
            }

            return true;
        }
        
        private bool CheckVisibility(TileTerrainVisual tile)
        {
            foreach (MapVisibilityComponent component in _components)
            {
                bool isVisible = component.IsVisible(tile);
                if (!isVisible)
                {
                    return false;
                }
            }

            return true;
        }

        private bool CheckVisibility(Doodad doodad)
        {
            foreach (MapVisibilityComponent component in _components)
            {
                bool isVisible = component.IsVisible(doodad);
                if (!isVisible)
                {
                    return false;
                }
            }

            return true;
        }
        
        private bool CheckVisibility(FloorTileComponent floorTile)
        {
            foreach (MapVisibilityComponent component in _components)
            {
                bool isVisible = component.IsVisible(floorTile);
                if (!isVisible)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Any component change re-evaluates every object, not just the ones the change affects.
        /// </summary>
        private void OnComponentChanged()
        {
            UpdateVisibility();
        }
    }
}
