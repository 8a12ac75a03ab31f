using UnityEngine;

namespace Moonfrost.Behaviour
{
  /// <summary>
  /// Procedure that is executed once. It no linger runs it
  /// is marked as successful or failed
  /// </summary>
  public abstract class Attempt : Procedure, ICondition
  {
    [SerializeField] protected string m_key;

    IModuleOwner ICondition.Owner { get; set; }
  }

  /// <summary>
  /// Owner is looked up once in Awake on this object or its parents, and stays null when nothing
  /// there implements TOwner.
  /// </summary>
  public abstract class Attempt<TOwner> : Attempt
  {
    public TOwner Owner { get; private set; }

    protected void Awake()
    {
      Owner = GetComponentInParent<TOwner>();
    }

    private void OnValidate()
    {
      // In the editor an empty key falls back to the concrete type name, so the key is never left
      // empty.
      if (string.IsNullOrEmpty(m_key))
        m_key = GetType().Name;
    }
  }
}
