/*
 * Base type for a remote config of type T, holding a base URL, a default route and an async
 * loader.
 */
using Cysharp.Threading.Tasks;
using Moonfrost.Network.QueryForms;

namespace Moonfrost.Network.Configurables
{
    public abstract class Config<T>
    {
        public abstract string Url { get; set; }
        public virtual string Rout
        {
            get
            {
                return "/config/loadOne";
            }
        }
        public abstract UniTask<T> LoadConfig();

        public Config(string url)
        {
            // Url is abstract, so this assignment runs the subclass setter before the subclass
            // constructor body has run.
            Url = url;
        }
    }
}
