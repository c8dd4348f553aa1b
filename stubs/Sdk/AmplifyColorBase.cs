// Stand-in for the Amplify Color asset: AmplifyColorBase, a camera effect component that holds its values; nothing is drawn.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
	public Texture LutTexture;
	public Texture LutBlendTexture;
	public float BlendAmount;
}
