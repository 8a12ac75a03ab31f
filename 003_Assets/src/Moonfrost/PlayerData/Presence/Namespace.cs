// Namespace that the character master imports but that holds no type of the game.
namespace Moonfrost.PlayerData.Presence { }
