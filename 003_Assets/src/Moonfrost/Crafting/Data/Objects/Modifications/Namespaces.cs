// Namespaces that crafting files import but that hold no type of the game.
namespace Moonfrost.Crafting.Data.Objects.Modifications { }
namespace Moonfrost.Crafting.Objects.Instances { }
namespace Moonfrost.Crafting.Workers.Instances { }
namespace Moonfrost.Rewards.Data { }
namespace Moonfrost.UI.Rewards { }
