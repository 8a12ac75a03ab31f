// Namespaces that world map files import but that hold no type of the game.
namespace CALVAREN.Musical { }
namespace CALVAREN.Sound { }
namespace CALVAREN.Steering { }
namespace CALVAREN.WorldMap.EnvironmentControls { }
namespace CALVAREN.WorldMap.Serialization { }
