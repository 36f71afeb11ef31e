// Namespaces that are only named by using directives; nothing in them is used. Those imported only
// by LanteTra files are empty. An empty namespace does not reach another assembly, so each one that
// Durak files import holds an internal marker class.
namespace LanteTra.Graphic { }
namespace LanteTra.Resource { }
namespace LanteTra.Coroutines { static class Imported { } }
namespace LanteTra.Serialize { static class Imported { } }
namespace LanteTra.UI.Animator { static class Imported { } }
namespace LanteTra.UI.Layouts { static class Imported { } }
namespace LanteTra.UI.Painter { static class Imported { } }
namespace LanteTra.UI.Pointing { static class Imported { } }
namespace LanteTra.UI.Sections { static class Imported { } }
namespace LanteTra.UI.Touches { static class Imported { } }
