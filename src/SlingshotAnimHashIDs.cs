using UnityEngine;

/// <summary>
/// Hashes of the slingshot animator's parameters; 0 until InitHashIDs (AnimHashManager) runs.
/// </summary>
public static class SlingshotAnimHashIDs
{
	public static int pullBackBool;
	public static int powerFloat;

	public static void InitHashIDs()
	{
		pullBackBool = Animator.StringToHash("pullBackBool");
		powerFloat   = Animator.StringToHash("powerFloat");
	}
}
