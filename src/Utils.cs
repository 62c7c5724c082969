using UnityEngine;

public static class Utils {

	/// <summary>
	/// True in the Windows or macOS web player, where the hosting page can be called.
	/// </summary>
	public static bool IsWebPlayer() {
		return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
	}
}
