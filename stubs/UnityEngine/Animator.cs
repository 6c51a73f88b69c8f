// Stand-in for UnityEngine.Animator and RuntimeAnimatorController: the animator holds its controller; no animation
// is played.
namespace UnityEngine
{
	public partial class RuntimeAnimatorController : Object
	{
	}

	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
	}
}
