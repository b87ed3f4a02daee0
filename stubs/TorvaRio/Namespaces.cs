// Stand-in for namespaces of the maker's libraries that the game imports but takes nothing from.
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
