/*
 * Data holder with one character index field and no constructor or serializer.
 */
using Moonfrost.Network.RuntimeNetwork;

namespace Moonfrost.Network.QueryForms
{
    internal class DeleteCharacterForm
    {
        public int characterIndex;
    }
}
