/*
 * Reports success only once m_time seconds of level time have passed since the call that started
 * the wait, then resets so the next call starts a new wait.
 */
using UnityEngine;

namespace Moonfrost.Behaviour
{
  public class WaitingAttempt : Attempt<IModuleOwner>
  {
    [SerializeField] private float m_time;
    [System.NonSerialized] private float m_startTime = -1;
    public override bool Evaluate(object target)
    {
      if (m_startTime < 0)
      {
        m_startTime = Time.timeSinceLevelLoad;
        return false;
      }

      if (m_startTime + m_time > Time.timeSinceLevelLoad)
        return false;

      m_startTime = -1;
      return true;
    }
  }
}
