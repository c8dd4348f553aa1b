/*
 * Button handler that tells the game networking singleton to leave the current game.
 */
using UnityEngine;

public class UILeaveGameButton : MonoBehaviour
{

	public void OnButtonPressed()
    {
		GameNetworking.Instance.LeaveGame();
	}

}
