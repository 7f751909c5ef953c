// Stands in for Unity's editor drawing (Gizmos) and XR settings (UnityEngine.XR.XRSettings): Gizmos keep their
// colour and matrix and draw nothing; XRSettings keep the values set.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Every Draw method in this stub has an empty body, unlike Unity, which draws these shapes
        /// in the Scene view during OnDrawGizmos.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawMesh(Mesh mesh, Vector3 position) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled = true;
        public static float eyeTextureResolutionScale = 1f;
        public static float renderViewportScale = 1f;
        public static bool showDeviceView = true;
        public static string loadedDeviceName = "";
        public static string[] supportedDevices = new string[0];
        public static bool isDeviceActive => enabled && loadedDeviceName != "";
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName;
    }
}
