/*
 * Contract for item properties that round-trip as a short string definition and can be wrapped as
 * a ReferencedProperty. Apply and Unfold do nothing by default, and SER_SEPARATOR splits fields in
 * the string definitions.
 */
using CALVAREN.Serialisation;
using Cysharp.Threading.Tasks;

namespace CALVAREN.Items.Data
{
    public interface ICustomItemProperty : ICustomSerializable, ICustomDeserializable
    {
        public const char SER_SEPARATOR = '.';

        public void Apply(ICustomItemProperty variation) { }
        public async UniTask Unfold() { }
        string GetStringDefinition();
        void ConfigureFromStringDefinition(string definition);
        ReferencedProperty ToProperty();
    }
}
