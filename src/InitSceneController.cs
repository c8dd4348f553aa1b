/*
 * Runs the start-up flow: after a two-second fade-in, it checks a list of Android permissions,
 * then checks for an expansion (OBB) file, then loads the "init" scene. Start sets mIsReady in the
 * fade callback, and Update does nothing until then. From there Update runs a small state machine
 * and advances at most one state per frame. Dialog and permission callbacks only write
 * mPermissionState, and the next Update acts on the new value. Granted and denied results both
 * move on to the next permission, so a refusal never blocks start-up.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using I2.Loc;

public class InitSceneController : MonoBehaviour
{
	private enum PermissionState
	{
		RequestNext,
		ShowRationale,
		ContinueAfterRationale,
		WaitingForResponse,
		Granted,
		Denied,
		Done
	}

	private const string cOBBCheckFileName = "OBBCheck";
	private PermissionState mPermissionState;
	private int mCurrentPermission;
	private string[] mPermissions = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE" };
	/// <summary>
	/// Parallel to mPermissions: the entry at the same index is the localization term for that
	/// permission's explanation.
	/// </summary>
	private string[] mPermissionsRationale = new string[] { "storage-permission" };
	private bool mTestedForOBB;
	private bool mIsReady;

	private void Start()
	{
		UIGlobalScreenFade.FadeTo(0f, 2f, delegate
		{
			mIsReady = true;
		});
	}

	private void Update()
	{
		if (!mIsReady)
		{
			return;
		}
		
		if (mPermissionState == PermissionState.RequestNext)
		{
			if (mCurrentPermission < mPermissions.Length)
			{
				if (!AndroidPermissionsManager.IsPermissionGranted(mPermissions[mCurrentPermission]))
				{
					// Unity's Object-to-bool conversion is true only when the resource loads, so
					// the explanation dialog appears only then; otherwise the request goes out
					// without it.
					if ((bool)Resources.Load(cOBBCheckFileName))
					{
						// Update has no branch for ShowRationale, so the flow stays parked here
						// until the dialog's OK callback moves it on.
						mPermissionState = PermissionState.ShowRationale;
						string text = LocalizationManager.GetTermTranslation(mPermissionsRationale[mCurrentPermission]);
						UIGlobalDialogWindow.GlobalNotify("Android".ToUpper(), text, LocalizationManager.GetTermTranslation("ok").ToUpper(), delegate
						{
							mPermissionState = PermissionState.ContinueAfterRationale;
						});
					}
					else
					{
						mPermissionState = PermissionState.ContinueAfterRationale;
					}
				}
				else
				{
					mPermissionState = PermissionState.Granted;
				}
			}
			else
			{
				mPermissionState = PermissionState.Done;
			}
		}
		else if (mPermissionState == PermissionState.ContinueAfterRationale)
		{
			// The state changes before the request so that later frames do not send it again;
			// WaitingForResponse also has no Update branch and waits for either callback.
			mPermissionState = PermissionState.WaitingForResponse;
			AndroidPermissionsManager.RequestPermission(new string[] { mPermissions[mCurrentPermission] }, new AndroidPermissionCallback(delegate(string grantedPermission)
			{
				mPermissionState = PermissionState.Granted;
			}, delegate(string deniedPermission)
			{
				mPermissionState = PermissionState.Denied;
			}));
		}
		else if (mPermissionState == PermissionState.Granted)
		{
			mCurrentPermission++;
			mPermissionState = PermissionState.RequestNext;
		}
		else if (mPermissionState == PermissionState.Denied)
		{
			mCurrentPermission++;
			mPermissionState = PermissionState.RequestNext;
		}
		else if (mPermissionState == PermissionState.Done)
		{
			// The first Done frame looks for the main OBB and starts a download when its path is
			// null; every later frame polls the OBBCheck resource until it loads.
			if (!mTestedForOBB)
			{
				mTestedForOBB = true;
				string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
				string mainOBBPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
				if (mainOBBPath == null)
				{
					GooglePlayDownloader.FetchOBB();
				}
			}
			else if ((bool)Resources.Load(cOBBCheckFileName))
			{
				// Update stops here: a fade asked for again every frame would restart and never end.
				mIsReady = false;
				LoadNextScene();
			}
		}
	}

	private void LoadNextScene()
	{
		UIGlobalScreenFade.FadeTo(1f, 2f, delegate
		{
			SceneManager.LoadScene("init");
		});
	}
}
