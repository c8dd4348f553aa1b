// Stand-in for the Unity engine: Sprite (an image asset; art is blank here).
namespace UnityEngine
{
	public partial class Sprite : Object
	{
	}
}
