using UnityEngine;

/// <summary>
/// One Unity layer picked in the inspector, stored as its index.
/// </summary>
[System.Serializable]
public class SingleUnityLayer
{
	[SerializeField]
	private int m_LayerIndex = 0;

	public int LayerIndex
	{
		get { return m_LayerIndex; }
	}

	public void Set(int layerIndex)
	{
		m_LayerIndex = layerIndex;
	}
}
