// Namespace that the floor grids import but that holds no type of the game.
namespace Moonfrost.SaveSystem.Serializables { }
