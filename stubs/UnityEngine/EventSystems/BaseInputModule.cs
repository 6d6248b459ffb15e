// Stand-in for UnityEngine.EventSystems.BaseInputModule: the base that input modules (the Rewired
// one) derive from. It processes no input.
namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
	}
}
