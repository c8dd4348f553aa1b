/*
 * Each controller adds itself to a lazily created static list on Awake and removes itself on
 * destroy, while Instance holds the most recently awakened one. CheckSettings shows or hides the
 * object to match the flare graphics setting.
 */
using System.Collections.Generic;
using UnityEngine;

public class FXProFlaresController : MonoBehaviour {

	public static List<FXProFlaresController> StaticList;
	public static FXProFlaresController Instance;

	[SerializeField]
    private ProFlareBatch flareBatch;    

	private void Awake() {

		Instance = this;

		if (StaticList == null) 
			StaticList = new List<FXProFlaresController>();
			
		StaticList.Add(this);
	}

	private void Start() {
		
	}

	public void CheckSettings() {

		gameObject.SetActive( GraphicsUtilities.CurrentFlares );
	}

	public ProFlareBatch GetFlareBatch() {
		return flareBatch;
	}

	private void OnDestroy() {
		StaticList.Remove(this);
	}
}
