// Namespace that the command queue imports but that holds no type of the game.
namespace Moonfrost.Character.Actions.Types { }
