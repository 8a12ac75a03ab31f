/*
 * Generic tag store kept as a list of tag lists, one per source container, plus arrays of status
 * processors and a list of tags no processor handles. Add, remove and lookup work across all inner
 * lists, and Cleanup empties the tags and resets every processor. SerializeJSON writes
 * comma-separated entries from the processors and from the unhandled tags' ids. PopulateFromJSON
 * reads such entries back, resolves the ids through a shared loader and hands each tag to the
 * overridable LoadTag.
 */
using Moonfrost.Data;
using System.Collections.Generic;
using Moonfrost.Serialization;
using System.Text;
using System;
using System.Linq;
using CALVAREN.Serialisation;

namespace Moonfrost.Tags
{
    using Moonfrost.Tags.Data;
    using UnityEngine;

    public class TagCollection<TTagFamily> :  ISerializable where TTagFamily : Tag
    {
        /// <summary>
        /// A static field in a generic class gives one loader per closed type, shared by all
        /// collections of that tag family.
        /// </summary>
        private static TagSODataLoader s_loader = new ();

        protected List<List<TTagFamily>> Tags = new ();
        protected List<IStatusProcessor<TTagFamily>[]> _statusProcessors = new ();

        protected List<TTagFamily> _unhandledTags = new List<TTagFamily>();

        public TagCollection()
        {
            Tags.Add(new List<TTagFamily>());
        }

        /// <summary>
        /// Collects the containers' inner lists without adding the default empty list, so a call
        /// with no containers leaves Tags empty.
        /// </summary>
        public TagCollection(params ITagContainer<TTagFamily, TagCollection<TTagFamily>>[] containers)
        {
            foreach (var container in containers)
            {
                foreach (var entry in container.Tags.Tags)
                {
                    Tags.AddDistinct(entry);
                }
            }
        }

        /// <summary>
        /// Calls every processor. A null entry counts as success, so the result is true if any
        /// entry is null or returns true, and false for an empty array. Example: [null, p] returns
        /// true even if p fails.
        /// </summary>
        protected bool SetStatusInstant(IStatusProcessor<TTagFamily>[] statusProcessors, TTagFamily tag, bool active)
        {
            var success = false;
            foreach (var statusProcessor in statusProcessors)
            {
                if (statusProcessor == null || statusProcessor.SetInstant(tag, active))
                {
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// A null tag is rejected before any list is touched. Otherwise the tag goes to every inner
        /// list, and the result is true when AddDistinct returns true for at least one.
        /// </summary>
        protected bool AddTagInternal(TTagFamily tag)
        {
            if (tag == null)
            {
                return false;
            }

            var success = false;
            foreach (var container in Tags)
            {
                if (container.AddDistinct(tag))
                {
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Hook for PopulateFromJSON; the timestamp is ignored here and used by subclasses.
        /// </summary>
        protected virtual bool LoadTag(TTagFamily tag, string timestamp)
        {
            return AddTagInternal(tag);
        }

        protected bool RemoveTagInternal(TTagFamily tag)
        {
            var success = false;
            foreach (var container in Tags)
            {
                if (container.Remove(tag))
                {
                    success = true;
                }
            }

            return success;
        }

        public virtual bool AddTag(TTagFamily tag)
        {
            return AddTagInternal(tag);
        }

        public virtual bool RemoveTag(TTagFamily tag)
        {
            return RemoveTagInternal(tag);
        }
        
        public virtual bool HasTag(TTagFamily tag)
        {
            foreach (var container in Tags)
            {
                if (container.Contains(tag))
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasTag(Func<TTagFamily, bool> condition)
        {
            return Tags.Exists(t => t.Exists(x=>condition(x)));
        }
        
        /// <summary>
        /// Stops at the first inner list that satisfies the condition.
        /// </summary>
        protected bool AnyContainer(Func<List<TTagFamily>, bool> condition)
        {
            foreach (var container in Tags)
            {
                if (condition(container))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Leaves one empty list, as after the default constructor; the processors are kept and
        /// only reset.
        /// </summary>
        public void Cleanup()
        {
            Tags.Clear();
            Tags.Add(new List<TTagFamily>());
            foreach (var statusProcessors in _statusProcessors)
            {
                foreach (var statusProcessor in statusProcessors)
                {
                    statusProcessor.Cleanup();
                }
            }
        }

        /// <summary>
        /// Example: processor data "A", a processor returning empty, and an unhandled tag with id
        /// "B" give "A,B,", always with a trailing comma.
        /// </summary>
        public string SerializeJSON()
        {
            var statuses = new StringBuilder();
            foreach (var statusProcessors in _statusProcessors)
            {
                foreach (var statusProcessor in statusProcessors)
                {
                    var data = statusProcessor.SerializeCustom();
                    if (!string.IsNullOrEmpty(data))
                    {
                        statuses.Append(data + ",");
                    }
                }
            }

            foreach (var tag in _unhandledTags)
            {
                var data = ((IIdentifiable<string>)tag).Id;
                statuses.Append(data + ",");
            }

            return statuses.ToString();
        }

        /// <summary>
        /// Adds to the current contents without clearing them first; null or empty input changes
        /// nothing.
        /// </summary>
        public void PopulateFromJSON(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var statuses = json.Split(',');

            foreach (var statusData in statuses)
            {
                // Skips blank pieces such as the one after the trailing comma.
                if (string.IsNullOrWhiteSpace(statusData))
                    continue;
                // Text before the first '-' is the tag id, and text after it, up to any second
                // '-', is the timestamp. An entry without '-' gets an empty timestamp.
                var tagData = statusData.Split("-");

                var id = tagData[0];
                var timestamp = tagData.Length > 1 ? tagData[1] : string.Empty;

                var tag = s_loader.Get(id);

                // Ids the loader can't resolve, and tags of another family, are ignored.
                if (tag)
                {
                    if (tag is TTagFamily typedTag)
                    {
                        LoadTag(typedTag, timestamp);
                    }
                }
            }
        }
    }
}
