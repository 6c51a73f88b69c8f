// Stand-in for UnityEngine.Joint2D: holds the body it connects to; joints are not solved.
namespace UnityEngine
{
	public partial class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;
	}
}
