/*
 * Tag collection that tracks whether something is wet or tilled, combining the tag lists of one or
 * more containers and driving status processors when those states change. AddTag resolves wet and
 * tilled tags by priority, so one winner replaces the others. LoadTag restores saved tags with
 * their timestamps without that resolution, and RemoveTag switches a state's processors off once
 * no tag of that kind remains. Tags that are neither wet nor tilled are kept as unhandled, so the
 * base class serializes them by id. ExtraYieldData merges the yield bonuses of every tag on each
 * read.
 */
using UnityEngine;
using Moonfrost.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using Moonfrost.Tags.Data;
using Moonfrost.Serialization;
using CALVAREN.Items;
using CALVAREN.Items.Data;
using CALVAREN.Items.LootItems;
using CALVAREN.RandomChoice.Data;
using CALVAREN.Serialisation;
using Moonfrost.Services;
using Moonfrost.WorldMap.Tiling;
using CALVAREN;

namespace Moonfrost.Tags
{
    public class PhysicalStateCollection : TagCollection<PhysicalStateTag>, IPhysicalState
    {
        protected ITagContainer<PhysicalStateTag, PhysicalStateCollection>[] _containers;
        
        /// <summary>
        /// In the multi-container constructor, entry i holds a processor only for a TileTerrain
        /// container and is null otherwise.
        /// </summary>
        protected IStatusProcessor<PhysicalStateTag>[] _wetStatus;
        protected IStatusProcessor<PhysicalStateTag>[] _tilledStatus;
        
        /// <summary>
        /// True when any inner list holds a tag with the Wet flag; Tilled works the same way.
        /// </summary>
        public bool Wet => AnyContainer(t => t.Exists(x => x.Wet));
        public bool Tilled => AnyContainer(t => t.Exists(x => x.Tilled));
        
        /// <summary>
        /// Rebuilt from the current tags on every read, not cached.
        /// </summary>
        public ExtraYieldData ExtraYieldData => GatherExtraDropChanceData();
        
        public PhysicalStateCollection(params ITagContainer<PhysicalStateTag, PhysicalStateCollection>[] containers)
        {
            _containers = containers;

            // Sized to the container count so index i matches containers[i]. Unfilled entries stay
            // null, and SetStatusInstant counts a null entry as success.
            _wetStatus = new IStatusProcessor<PhysicalStateTag>[containers.Length];
            _tilledStatus = new IStatusProcessor<PhysicalStateTag>[containers.Length];
            
            // Drops the empty list the base default constructor adds, so only the containers'
            // lists remain.
            Tags.Clear();
            for (var i = 0; i < containers.Length; i++)
            {
                if (containers[i] == null)
                {
                    continue;
                }

                if (containers[i] is TileTerrain)
                {
                    // Reads index 0 of the tile's own processor arrays, which therefore must not
                    // be empty.
                    _wetStatus[i] = containers[i].Tags._wetStatus[0];
                    _tilledStatus[i] = containers[i].Tags._tilledStatus[0];
                }
                
                if (containers[i].Tags != null)
                {
                    // AddRange adds the containers' inner list objects themselves, so tags added
                    // or removed here change those containers' lists too.
                    Tags.AddRange(containers[i].Tags.Tags);
                }
                else
                {
                    // A container without a collection still gets a list here, an empty one.
                    Tags.Add(new List<PhysicalStateTag>());
                }
            }

            // Registered with the base so Cleanup and SerializeJSON reach every wet and tilled
            // processor.
            _statusProcessors.Add(_wetStatus);
            _statusProcessors.Add(_tilledStatus);
        }
        
        /// <summary>
        /// Single-container form that uses the given processors directly and starts from one fresh
        /// empty list rather than the container's tags.
        /// </summary>
        public PhysicalStateCollection(ITagContainer<PhysicalStateTag, PhysicalStateCollection> container, IStatusProcessor<PhysicalStateTag>[] wetStatusProcessors, IStatusProcessor<PhysicalStateTag>[] tilledStatusProcessors)
        {
            _containers = new []{container};
            _wetStatus = wetStatusProcessors;
            _tilledStatus = tilledStatusProcessors;
            
            Tags.Clear();
            Tags.Add(new List<PhysicalStateTag>());

            _statusProcessors.Add(_wetStatus);
            _statusProcessors.Add(_tilledStatus);
        }
        
        /// <summary>
        /// Example: with a wet tag of priority 3 present, adding a wet tag of priority 2 keeps the
        /// priority-3 tag. Every wet tag is removed, the wet processors are set on with the winner,
        /// and only the winner is added back to each list.
        /// </summary>
        public override bool AddTag(PhysicalStateTag tag)
        {
            bool addedAnything = false;
            
            if (tag.Wet)
            {
                PhysicalStateTag highestPriorityTag = FindHighestPriorityTag(tag, (x)=>x.Wet);
                // Removal happens even if SetStatusInstant then fails, in which case no wet tag
                // remains.
                RemoveAllMatching(x=>x.Wet);
                    
                if (SetStatusInstant(_wetStatus, highestPriorityTag, true))
                {
                    addedAnything |= AddTagInternal(highestPriorityTag);
                }
            }

            // A tag that is both wet and tilled goes through both branches.
            if (tag.Tilled)
            {
                PhysicalStateTag highestPriorityTag = FindHighestPriorityTag(tag, (x)=>x.Tilled);
                RemoveAllMatching(x=>x.Tilled);
                
                if (SetStatusInstant(_tilledStatus, highestPriorityTag, true))
                {
                    addedAnything |= AddTagInternal(highestPriorityTag);
                }
            }
            if (!tag.Wet && !tag.Tilled)
            {
                addedAnything |= AddTagInternal(tag);
                // Recorded so SerializeJSON writes this tag's id; wet and tilled state is saved
                // through the processors.
                _unhandledTags.Add(tag);
            }

            return addedAnything;
        }
        
        /// <summary>
        /// Restores a saved tag: each matching processor loads it with its timestamp, and the tag
        /// is added without priority resolution, so several wet tags can coexist after loading.
        /// Always reports true.
        /// </summary>
        protected override bool LoadTag(PhysicalStateTag tag, string timestamp)
        {
            if (tag.Wet)
            {
                foreach (var statusProcessor in _wetStatus)
                {
                    statusProcessor.Load(tag, timestamp);
                }
                AddTagInternal(tag);
            }

            if (tag.Tilled)
            {
                foreach (var statusProcessor in _tilledStatus)
                {
                    statusProcessor.Load(tag, timestamp);
                }

                AddTagInternal(tag);
            }

            if (!tag.Wet && !tag.Tilled)
            {
                AddTagInternal(tag);
                _unhandledTags.Add(tag);
            }
            return true;
        }

        public override bool RemoveTag(PhysicalStateTag tag)
        {
            var removedAnything = false;

            // Does nothing for the wet part when no wet tag is present.
            if (tag.Wet && Wet)
            {
                removedAnything |= RemoveTagInternal(tag);
                // Processors are switched off only once no wet tag is left in any list, not while
                // another wet tag remains.
                if (!Wet)
                {
                    SetStatusInstant(_wetStatus, tag, false);
                }
            }
            
            if (tag.Tilled && Tilled)
            {
                removedAnything |= RemoveTagInternal(tag);
                if (!Tilled)
                {
                    SetStatusInstant(_tilledStatus, tag, false);
                }
            }

            if (!tag.Wet && !tag.Tilled)
            {
                removedAnything |= RemoveTagInternal(tag);
            }

            return removedAnything;
        }
        
        /// <summary>
        /// Only a strictly higher priority replaces the current choice, so on ties the starting tag
        /// wins. Example: a starting priority of 2, with stored wet tags of priorities 2 and 3,
        /// returns the priority-3 tag.
        /// </summary>
        PhysicalStateTag FindHighestPriorityTag(PhysicalStateTag startingTag, Predicate<IPhysicalState> condition)
        {
            var highestPriorityTag = startingTag;
            var highestPriority = startingTag.Priority;
                    
            foreach (var container in Tags)
            {
                for (var j = 0; j < container.Count; j++)
                {
                    var tag = container[j];
                    if (tag.Priority > highestPriority && condition(tag))
                    {
                        highestPriorityTag = tag;
                        highestPriority = tag.Priority;
                    }
                }
            }

            return highestPriorityTag;
        }

        bool RemoveAllMatching(Predicate<IPhysicalState> condition)
        {
            var removedAnything = false;
            
            foreach (var container in Tags)
            {
                for (var j = 0; j < container.Count; j++)
                {
                    if (condition(container[j]) && container.Remove(container[j]))
                    {
                        removedAnything = true;
                        // Steps back because Remove shifts the next element into index j, which
                        // must still be checked.
                        j--;
                    }
                }
            }

            return removedAnything;
        }
        
        /// <summary>
        /// Collects per-item and per-rarity extra yields from every tag into new collections and
        /// sums the quantity multipliers through Add. A tag without yield data, or without one
        /// section, is skipped for that part. A tag present in several inner lists is gathered once
        /// per list.
        /// </summary>
        private ExtraYieldData GatherExtraDropChanceData()
        {
            var itemExtraYieldDataList = new List<ItemExtraYieldData>();
            var rarityExtraYieldDataList = new List<RarityExtraYieldData>();
            var yieldQuantityMultiplierData = new YieldQuantityMultiplierData();
            
            foreach (var container in Tags)
            {
                foreach (var tagFamily in container)
                {
                    var tagExtraYieldData = tagFamily.ExtraYieldData;
                    if (tagExtraYieldData is null)
                    {
                        continue;
                    }

                    var tagItemExtraYieldDataCollection = tagExtraYieldData.SpecificItemExtraYield;
                    if (tagItemExtraYieldDataCollection is not null)
                    {
                        itemExtraYieldDataList.AddRange(tagItemExtraYieldDataCollection.ExtraYieldArray);
                    }

                    var tagRarityExtraYieldDataCollection = tagExtraYieldData.RarityExtraYield;
                    if (tagRarityExtraYieldDataCollection is not null)
                    {
                        rarityExtraYieldDataList.AddRange(tagRarityExtraYieldDataCollection.ExtraYieldArray);
                    }

                    var tagYieldQuantityMultiplierData = tagExtraYieldData.YieldQuantityMultiplier;
                    if (tagYieldQuantityMultiplierData is not null)
                    {
                        yieldQuantityMultiplierData.Add(tagYieldQuantityMultiplierData);
                    }
                }
            }

            var resultItemExtraYieldDataCollection = new ItemExtraYieldDataCollection(itemExtraYieldDataList.ToArray());
            var resultRarityExtraYieldDataCollection = new RarityExtraYieldDataCollection(rarityExtraYieldDataList.ToArray());

            return new ExtraYieldData(resultItemExtraYieldDataCollection, resultRarityExtraYieldDataCollection,
                yieldQuantityMultiplierData);
        }
    }
}
