// Stand-in for UnityEngine.Texture2D as the Facebook results name it, until the engine's own texture stand-in is merged
// (then this empty part is deleted).
namespace UnityEngine
{
	public partial class Texture2D { }
}
