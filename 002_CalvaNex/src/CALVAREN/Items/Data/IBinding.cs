using System;

namespace CALVAREN.Items.Data
{
    /// <summary>
    /// A value a view can follow: the handler runs when it changes.
    /// </summary>
    public interface IBinding
    {
        /// <summary>
        /// Unsubscribe needs the same delegate instance that was passed to Subscribe.
        /// </summary>
        void Subscribe(Action handler);
        void Unsubscribe(Action handler);
    }
}
