// Stand-in for the UnityEngine namespaces that src/ files open with `using` but take nothing from
// (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.AI, UnityEngine.Networking): each holds one of its
// Unity types, without members, so that the namespace exists.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
}

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour { }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
