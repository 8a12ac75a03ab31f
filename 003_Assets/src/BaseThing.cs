/*
 * Base behaviour for scene objects that own a puppet. Awake builds the visual state wrapper, Start
 * attaches the puppet to this object, and the Set* methods forward highlight, occluder, delete and
 * build-preview states to that wrapper. Each state setter returns early when no puppet is
 * assigned, and SetVisible resets the visuals whenever the object is shown.
 */
using UnityEngine;
using Moonfrost;

public class BaseThing : MonoBehaviour
{
    public BasePuppet Puppet;
    PuppetVisualState _puppetVisualState;

    protected virtual void Awake()
    {
        // Built in Awake, before Start runs SetupOn, so the wrapper exists even when Puppet is
        // null; the setters guard that case themselves.
        _puppetVisualState = new PuppetVisualState(Puppet);
    }

    protected virtual void Start()
    {
        if(Puppet) Puppet.SetupOn(this);
    }

    //Reset all display/physics/colour characteristic of Puppet and BasePuppet Class
    public virtual void ResetToDefault()
    {
        _puppetVisualState?.Reset();
    }

    //Remove this gameobject
    public virtual void DestroyThing(bool immediate_ = false)
    {

        // Unity only allows Destroy in play mode, so edit-mode callers get DestroyImmediate
        // whatever the flag says.
        if (immediate_||!Application.isPlaying) DestroyImmediate(gameObject);
        else Destroy(gameObject);
    }

    //Return to default and hide/unhide
    public virtual void SetVisible(bool isVisible)
    {
        // Uses Unity's overloaded null check, so a call on an already destroyed object skips the
        // activation.
        if (this != null && gameObject != null) gameObject.SetActive(isVisible);
        if(Puppet != null) Puppet.gameObject.SetActive(isVisible);
        if (isVisible) ResetToDefault();
    }

    //Set to occluder visibility
    public void SetOccluder(bool isOccluder)
    {
        if (!Puppet) return;

        // StaticItem instances without a Definition are left untouched.
        if (this is Moonfrost.Items.StaticItem && (this as Moonfrost.Items.StaticItem).Definition == null)
            return;

        _puppetVisualState?.SetOccluder(isOccluder);
    }

    //Set to selected visibility
    public void SetSelected(bool isSelected,bool isPermanent = false, bool isInvalid = false)
    {
        if (!Puppet)return;

        _puppetVisualState?.SetSelected(isSelected, isInvalid);
    }
    
    //Set to deleted visibility
    public void SetDeleteState(bool isToDelete)
    {
        if (!Puppet) return;

        _puppetVisualState?.SetDeleteState(isToDelete);
    }

    //Set to target build visibility
    public void SetIsBuildPreview(bool isBuildPreview)
    {
        if (!Puppet) return;

        _puppetVisualState?.SetIsBuildPreview(isBuildPreview);
    }

    //Puppet Collider Button API:
    public virtual void OnTriggerLinkEnter(ColliderLink linkTrigger_, Collider other) { }


    private void OnDrawGizmosSelected()
    {
        DoGizmoSelected();
    }

    public virtual void DoGizmoSelected()
    {

    }
}
