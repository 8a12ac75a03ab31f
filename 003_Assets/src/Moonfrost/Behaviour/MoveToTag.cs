/*
 * Moves the owner toward the closest space within m_radius that carries m_tag, using a map fetched
 * lazily from the MapLoader service on first use.
 */
using Moonfrost.Services;
using Moonfrost.Tags;
using Moonfrost.WorldMap;
using UnityEngine;
using Space = Moonfrost.WorldMap.Space;

namespace Moonfrost.Behaviour
{
  public class MoveToTagAttempt : Attempt<IMoving>
  {
    [SerializeField] private Tag m_tag;
    [SerializeField] private int m_radius = 5;
    private Map _map;
    private Map map => _map == null
      ? _map = ServiceLocator.Active.Get<MapLoader>().MapToUse
      : _map;
    private Space _target;

    public void SetTestValues(Tag tag, int radius)
    {
      this.m_tag = tag;
      this.m_radius = radius;
    }

    public override bool IsExecuting
    {
      get
      {
        // Execution ends when the owner arrives at the target, switches to another target tile, or
        // the target loses the tag.
        return _target != null && Owner.TargetTile == _target && Owner.Container != _target &&
          ((ITagContainer)_target).HasTag(m_tag);
      }
    }

    public override bool Evaluate(object target)
    {
      _target = map.GetClosestWithTag(Owner, m_radius, new Tag[] { m_tag });
      if (_target == null)
        return false;
      return Owner.Move(_target);
    }
  }
}
