using CALVAREN.Serialisation;

namespace Moonfrost.Tags
{
    /// <summary>Runs the timed effect of a tag family's state (e.g. wet or tilled ground) and saves it.</summary>
    public interface IStatusProcessor<TTag> : ICustomSerializable where TTag : Tag
    {
        /// <summary>
        /// Callers treat true as "state applied" and only then keep the tag.
        /// </summary>
        bool SetInstant(TTag tag, bool active);

        void Load(TTag tag, string time);

        void Cleanup();
    }
}
