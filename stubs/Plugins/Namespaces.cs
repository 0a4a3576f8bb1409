// Stand-in for plug-in namespaces that the scripts only import (tweening, event helpers, anti-cheat
// types, the Windows device plug-in, the doc connector's namespace): each needs to exist and
// nothing more.
namespace DG.Tweening { internal class Namespace { } }
namespace UnionAssets.FLE { internal class Namespace { } }
namespace VoodooSec { internal class Namespace { } }
namespace SA.WindowsDevicePlugin { internal class Namespace { } }
namespace Google { internal class Namespace { } }
