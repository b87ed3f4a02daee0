// Stand-in for namespaces of the maker's and third-party libraries (DOTween, MsgPack, Rallevan) that
// the game imports but takes nothing from.
namespace Util.CruShared { }
namespace TorvaRio { }
namespace TorvaRio.Str { }
namespace TorvaRio.Messages { }
namespace TorvaRio.Extension { }
namespace TorvaRio.UnityUtils { }
namespace TorvaRio.Net { }
namespace Grandma { }
namespace Crutils { }
namespace Crutils.Logging { }
namespace DG.Tweening { }
namespace MsgPack { }
namespace Rallevan { }
