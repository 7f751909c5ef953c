using UnityEngine;

/// <summary>
/// Shader property ids used by the player's hand and the handles it grabs; 0 until
/// InitializeHashIDs (AnimHashManager) runs.
/// </summary>
public static class HandAnimHashIDs
{
	public static int shaderEmissiveProperty;

	public static void InitializeHashIDs()
	{
		shaderEmissiveProperty = Shader.PropertyToID("_Emissive");
	}
}
