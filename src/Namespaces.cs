/// <summary>
/// Namespaces that the boss files and GamePauseHandler name in their using lines; they hold no
/// type of their own yet.
/// </summary>
namespace GameResources {
	internal static class Namespace { }
}

namespace UI {
	internal static class Namespace { }
}
