using CALVAREN.Items.Container;

namespace Moonfrost
{
    /// <summary>A view element that follows the item slot its parent view shows.</summary>
    public interface IDataSubscriber
    {
        /// <summary>
        /// UnbindFromData is given the slot to stop following, which is the one passed here before.
        /// </summary>
        void BindToData(ItemSlot slot);

        void UnbindFromData(ItemSlot slot);
    }
}
