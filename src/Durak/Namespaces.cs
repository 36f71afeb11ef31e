// Namespaces the game imports without taking any type from them.
namespace Durak.Collections.Intrusives { }
namespace Durak.Common.Tutorial { }
namespace Durak.Content { }
namespace Durak.Net { }
namespace Durak.Shop { }
