/*
 * Tag loader preset with a path, name template and label for tag assets. Any argument can be
 * overridden, and the static loader in TagCollection uses these defaults.
 */
using Moonfrost.Data.DataLoading;
using UnityEngine.AddressableAssets;

namespace Moonfrost.Tags.Data
{
    public class TagSODataLoader : AddressablesSODataLoader<Tag, string>, ITagDataLoader
    {
        public const string DEFAULT_PATH = "Moonfrost/Moonfrost.Tag/";
        public const string DEFAULT_TEMPLATE = "{0}_Tag";
        public const string DEFAULT_LABEL = "Tag";
        
        public TagSODataLoader(
            string path = DEFAULT_PATH, 
            string template = DEFAULT_TEMPLATE, 
            string label = DEFAULT_LABEL) : 
            base(path, template, label, 20)
        {
        }
    }
}
