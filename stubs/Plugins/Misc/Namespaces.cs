// Stands in for PlayFab, PlayFab.ClientModels, Jacovone, TMPro and Reign.Core.EntityFactory: the game
// only names them in using lines, so each namespace holds one internal placeholder type.
namespace PlayFab { internal static class Placeholder { } }
namespace PlayFab.ClientModels { internal static class Placeholder { } }
namespace Jacovone { internal static class Placeholder { } }
namespace TMPro { internal static class Placeholder { } }
namespace Reign.Core.EntityFactory { internal static class Placeholder { } }
