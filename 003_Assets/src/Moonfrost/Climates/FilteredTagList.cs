/*
 * GetTagsFor works out which configured tags a given tag container should receive, or returns null
 * when none apply. The strength threshold, active flag and chance are only stored here for callers
 * to read. Serialized fields let all of these be set in the inspector.
 */
using System;
using System.Collections.Generic;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Climates
{
    // Tags a weather hands to a tagged thing that carries all of the filter tags.
    [Serializable]
    public class FilteredTagList
    {
        [SerializeField, Tooltip("Tags the recipient must have")]
        private List<Tag> _filter = new List<Tag>();
        [SerializeField, Tooltip("Tags given to the recipient")]
        private List<Tag> _tags = new List<Tag>();

        [field: SerializeField, Tooltip("Weather strength needed to provide the tags")]
        public float StrengthThreshold { get; private set; }
        [field: SerializeField, Tooltip("Apply the tags to random things on the map while the weather lasts")]
        public bool ApplyActively { get; private set; }
        [field: SerializeField, Range(0f, 1f), Tooltip("Chance that one recipient gets the tags")]
        public float ChanceToApply { get; private set; } = 1f;

        public List<Tag> GetTagsFor(ITagContainer tagged)
        {
            // An empty filter lets every recipient pass; one missing filter tag rejects it.
            foreach (Tag tag in _filter)
            {
                if (!tagged.HasTag(tag))
                {
                    return null;
                }
            }

            // Keeps only tags the recipient is compatible with and lacks, so a recipient that
            // already has them all gets null, not an empty list. Example: filter {A}, tags {B, C};
            // a recipient that has A and C and accepts B gets {B}.
            List<Tag> tags = _tags.FindAll(tag => tagged.CompatibleWith(tag) && !tagged.HasTag(tag));
            return tags.Count > 0 ? tags : null;
        }
    }
}
