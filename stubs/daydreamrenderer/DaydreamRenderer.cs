// Stand-in for the Daydream Renderer plug-in's DaydreamRenderer component (namespace
// daydreamrenderer): keeps the fog settings and pushes them to the global shader values.
using UnityEngine;

namespace daydreamrenderer
{
	public class DaydreamRenderer : MonoBehaviour
	{
		public Vector4 m_fogHeight;
		public Color m_fogColorNear;
		public Color m_fogColorFar;

		public void UpdateFogParam()
		{
			Shader.SetGlobalVector("dr_FogHeight", m_fogHeight);
			Shader.SetGlobalColor("dr_FogColorNear", m_fogColorNear);
			Shader.SetGlobalColor("dr_FogColorFar", m_fogColorFar);
		}
	}
}
