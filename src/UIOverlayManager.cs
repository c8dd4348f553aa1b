/*
 * Keeps one UIOverlayManager alive across scene loads; any later copy destroys its own GameObject.
 */
using UnityEngine;

public class UIOverlayManager : MonoBehaviour
{
	
	public static UIOverlayManager Instance;
	
	private void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
