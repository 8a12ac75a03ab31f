// Namespaces that CALVAREN files import but that hold no type of the library.
namespace CALVAREN.EntryPoints { }
namespace CALVAREN.Items.Database { }
namespace CALVAREN.Items.Definition { }
namespace CALVAREN.Items.Loading { }
