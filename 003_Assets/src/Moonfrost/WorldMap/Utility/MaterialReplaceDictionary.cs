/*
 * Keeps a two-way map between original materials and the replacement materials made for them, and
 * owns the replacements: CleanUp destroys every replacement and empties both maps, leaving
 * originals alone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.WorldMap.Utility
{
    public class MaterialReplaceDictionary
    {
        private Dictionary<Material, Material> _origMatToReplacementMaterial = new Dictionary<Material, Material>();
        private Dictionary<Material, Material> _replacementMatToOrigMaterial = new Dictionary<Material, Material>();

        public bool TryGetReplacementMaterial(Material origMaterial, out Material replacementMaterial)
        {
            // A material that is already a replacement is returned as its own replacement, so it
            // is never replaced twice.
            if (_replacementMatToOrigMaterial.ContainsKey(origMaterial))
            {
                replacementMaterial = origMaterial;
                return true;
            }

            if (_origMatToReplacementMaterial.TryGetValue(origMaterial, out replacementMaterial))
            {
                return true;
            }

            return false;
        }


        public bool TryGetOrigMaterial(Material replacementMaterial, out Material origMaterial)
        {
            // Unity's overloaded equality also treats destroyed materials as null here.
            if (replacementMaterial == null)
            {
                origMaterial = null;
                return false;
            }
            
            if (_replacementMatToOrigMaterial.TryGetValue(replacementMaterial, out origMaterial))
            {
                return true;
            }

            return false;
        }

        public void AddMaterial(Material origMaterial, Material replacementMaterial)
        {
            // Registering a replacement as an original is ignored; Dictionary.Add throws if the
            // original already has a replacement or the replacement is already mapped.
            if (_replacementMatToOrigMaterial.ContainsKey(origMaterial))
            {
                return;
            }
            
            _origMatToReplacementMaterial.Add(origMaterial, replacementMaterial);
            _replacementMatToOrigMaterial.Add(replacementMaterial, origMaterial);
        }

        public void CleanUp()
        {
            foreach (var mat in _origMatToReplacementMaterial.Values)
            {
                Object.Destroy(mat);
            }
            _replacementMatToOrigMaterial.Clear();
            _origMatToReplacementMaterial.Clear();
        }
    }
}
