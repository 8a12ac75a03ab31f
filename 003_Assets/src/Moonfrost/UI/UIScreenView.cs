using System;
using UnityEngine;

namespace Moonfrost.UI
{
    public class UIScreenView : MonoBehaviour
    {
        protected UIScreenLoader _screenLoader;

        public virtual bool IsOpen { get; set; }
        public virtual event Action OnStatusChanged;
        
        public virtual void Initialize(UIScreenLoader screenLoader)
        {
            _screenLoader = screenLoader;
        }

        /// <summary>
        /// Runs on a hardware back input
        /// </summary>
        public virtual bool OnBackPressed() { return false; }

        /// <summary>
        ///  To run without client input
        /// </summary>
        public virtual void Close()
        {
            // Destroy is deferred to the end of the frame, so OnClosed still runs while the object
            // exists; Initialize must have set the loader.
            Destroy(gameObject);

            _screenLoader.OnClosed?.Invoke(_screenLoader);
        }
    }
}
