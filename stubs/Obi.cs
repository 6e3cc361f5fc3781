// Stand-in for the Obi Rope asset: the rope and its cursor as components; nothing of them is called.
namespace Obi
{
    public class ObiRope : UnityEngine.MonoBehaviour { }

    public class ObiRopeCursor : UnityEngine.MonoBehaviour { }
}
