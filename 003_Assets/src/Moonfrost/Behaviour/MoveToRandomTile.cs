/*
 * Finds an unoccupied ground tile within _radius of the owner and asks the owner to move there,
 * while skipping tiles with the tags in _tagsToAvoid. When _aroundStartPos is set, the search is
 * centred on the owner's position from the first evaluation instead. The procedure counts as
 * executing while the owner's target tile is still the chosen tile.
 */
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.Serialization;
using Moonfrost.Tags;

namespace Moonfrost.Behaviour
{
  public class MoveToRandomTile : Attempt<IMoving>
  {
    [SerializeField, FormerlySerializedAs("m_radius")] private int _radius = 5;
    [SerializeField]
    private Tag[] _tagsToAvoid = new Tag[0];
    [SerializeField] private bool _aroundStartPos;
    private Vector3 _startPosition;

    private MapLoader _mapLoader;
    private bool _initialized;

    public override bool IsExecuting
    {
      get
      {
        // Once the owner picks a different target tile, or no tile was chosen, the procedure stops
        // reporting as executing.
        return _target != null && Owner.TargetTile == _target;
      }
    }

    private IContainer _target;

    public override bool Evaluate(object target)
    {
      if (Owner == null)
      {
        Debug.LogWarning($"[MoveToRandomTile] Evaluate {gameObject} no Owner", gameObject);
        return false;
      }

      if (Owner.Container == null)
      {
        Debug.LogWarning($"[MoveToRandomTile] Evaluate {gameObject} Owner has no CurrentTile", gameObject);
        return false;
      }

      // The start position and map loader are captured once, on the first Evaluate whose owner has
      // a container, so later searches reuse that origin.
      if (!_initialized)
      {
        _startPosition = Owner.Position;
        _mapLoader = ServiceLocator.Active.Get<MapLoader>();
        _initialized = true;
      }

      _target = _mapLoader.MapToUse.FindUnoccupiedGroundNearby(
        _aroundStartPos ? _startPosition : Owner.Position, _radius, 20, _tagsToAvoid);

      if (_target == null)
      {
        Debug.LogWarning($"{gameObject} Failed to find free tile", gameObject);
        return false;
      }
      return Owner.Move(_target);
    }
  }
}
