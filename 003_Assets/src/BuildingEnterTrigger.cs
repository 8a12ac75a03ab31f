/*
 * Shows one group of scene objects and hides another while a collider on layer 7 is inside this
 * object's trigger box, and reverses both when it leaves. Both trigger callbacks set the same flag
 * and then apply it to the two groups in one pass.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BuildingEnterTrigger : MonoBehaviour
{
    [Header("Layer should be set to EnvZone to interact with the player puppet")]
    [Space]
    [SerializeField] private GameObject[] EnableOnEnterZone;
    [SerializeField] private GameObject[] DisableOnEnterZone;
    
    private bool _isInside;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 7)//EnvZone
        {
            _isInside = true;
            SetObjectVisibility();
        }
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 7)//EnvZone
        {
            _isInside = false;
            SetObjectVisibility();
        }
    }

    /// <summary>
    /// Entries left empty in either array are skipped by the null-conditional call, but each array
    /// itself must exist.
    /// </summary>
    private void SetObjectVisibility()
    {
        if(EnableOnEnterZone.Length > 0)
            foreach (var g in EnableOnEnterZone)
            {
                g?.SetActive(_isInside);
            }
        
        if(DisableOnEnterZone.Length > 0)
            foreach (var g in DisableOnEnterZone)
            {
                g?.SetActive(!_isInside);
            }
    }
}
