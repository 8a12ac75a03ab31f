namespace Moonfrost.Network.QueryForms
{
    /// <summary>
    /// Marker with no members; it only tags types as query bodies.
    /// </summary>
    public interface IQueryBody
    {
    }
}
