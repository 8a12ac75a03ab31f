// Namespaces that the target highlighting imports but that hold no type of the game.
namespace Moonfrost.CMSSystem.Gameplay { }
namespace Moonfrost.WorldMap.Gameplay { }
