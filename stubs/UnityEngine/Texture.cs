// Stand-in for the Unity engine: Texture.
namespace UnityEngine
{
	public partial class Texture : Object
	{
	}
}
