// Stand-in for UnityEngine.Joint2D: holds the body it connects to; joints are not solved, a jointed body just keeps
// its place (see Rigidbody2D.Step).
namespace UnityEngine
{
	public partial class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}
}
