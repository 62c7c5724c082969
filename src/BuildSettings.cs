/// <summary>
/// A ScriptableObject asset holding two distribution flags. Each query combines a flag with the
/// runtime platform, so Android_IsAmazon only matters on Android and Web_Using_SPIL only matters in
/// the Windows or macOS web player.
/// </summary>
[System.Serializable]
public class BuildSettings : UnityEngine.ScriptableObject {
	public bool Android_IsAmazon=true;
	public bool Web_Using_SPIL=true;

	public bool IsAmazon() {
		return UnityEngine.Application.platform==UnityEngine.RuntimePlatform.Android && Android_IsAmazon;
	}

	public bool IsGooglePlay() {
		return UnityEngine.Application.platform==UnityEngine.RuntimePlatform.Android && Android_IsAmazon==false;
	}

	public bool IsA10WithSPILAPI() {
		return Web_Using_SPIL
		&& (UnityEngine.Application.platform==UnityEngine.RuntimePlatform.WindowsWebPlayer || UnityEngine.Application.platform==UnityEngine.RuntimePlatform.OSXWebPlayer);
	}

	public override string ToString() {
		return "BuildSettings: amazon="+Android_IsAmazon;
	}
}
