// Stand-in for the Android permissions plug-in: every permission counts as granted.
using System;

public class AndroidPermissionCallback
{
	private readonly Action<string> onGranted;
	private readonly Action<string> onDenied;

	public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
	{
		onGranted = onGrantedCallback;
		onDenied = onDeniedCallback;
	}

	public void OnPermissionGranted(string permissionName)
	{
		onGranted(permissionName);
	}

	public void OnPermissionDenied(string permissionName)
	{
		onDenied(permissionName);
	}
}

public static class AndroidPermissionsManager
{
	public static bool IsPermissionGranted(string permissionName)
	{
		return true;
	}

	public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
	{
		foreach (string permissionName in permissionNames)
		{
			// Calls back at once, before returning, unlike the plug-in, which answers after
			// Android's permission dialog.
			callback.OnPermissionGranted(permissionName);
		}
	}
}
