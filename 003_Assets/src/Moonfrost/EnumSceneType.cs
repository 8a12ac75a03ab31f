/*
 * Scene kinds UI, Map and Main, with UI as the default zero value.
 */
namespace Moonfrost
{
    public enum EnumSceneType
    {
        UI,
        Map,
        Main
    }
}
