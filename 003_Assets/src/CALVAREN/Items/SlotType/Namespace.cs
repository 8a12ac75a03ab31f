// Namespaces that the targeting mediator and the camera pointer panning import but that hold no type of the game.
namespace CALVAREN.Items.SlotType { }
namespace CALVAREN.ActionLayer.Objects.GameObjects.Player.Connector { }
namespace CALVAREN.Utility.Layers { }
namespace Moonfrost.Buildings.View { }
namespace Moonfrost.Salvaging { }
namespace Moonfrost.Furnishing { }
