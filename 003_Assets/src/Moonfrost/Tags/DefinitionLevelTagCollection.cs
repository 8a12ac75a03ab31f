/*
 * Implements a read-only tag collection whose membership comes from one provider's single tag, not
 * a stored list. Add and remove always fail, loading always reports success, and HasTag compares
 * only against the provider's tag.
 */
namespace Moonfrost.Tags
{
    public abstract class DefinitionLevelTagCollection<TTag> : TagCollection<TTag> where TTag : Tag
    {
        protected readonly ITagProvider<TTag> _provider;

        public DefinitionLevelTagCollection(ITagProvider<TTag> provider) 
            => _provider = provider;

        /// <summary>
        /// Shares the source's provider, so both collections answer from the same tag.
        /// </summary>
        public DefinitionLevelTagCollection(DefinitionLevelTagCollection<TTag> collection)
            => _provider = collection._provider;

        
        public override bool AddTag(TTag tag) => false;
        public override bool RemoveTag(TTag tag) => false;
        public override bool HasTag(TTag tag) => _provider.Tag == tag;

        protected override bool LoadTag(TTag tag, string timestamp) => true;
    }
}
