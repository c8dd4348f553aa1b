// Stand-in for the Unity engine: Light (holds its colour; nothing is lit).
namespace UnityEngine
{
	public partial class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
