// Stand-in for the Unity engine: the UnityEngine.UI and UnityEngine.iOS namespaces, which the scripts name in
// `using`s without calling into them (not Unity's code).
namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour { }
}

namespace UnityEngine.iOS
{
	public static class Device { }
}
