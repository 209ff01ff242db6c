// Stand-in for the Unity engine: Input, Screen, Camera, QualitySettings, LayerMask, SystemInfo - no device here:
// nothing is pressed or touched (the mouse stands where the Player's console puts a press), the screen is 1280x720,
// cameras hold their values (not Unity's code).
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static int touchCount => 0;
		/// <summary>There are no touches: any index is out of range, as in the engine.</summary>
		public static Touch GetTouch(int index) => throw new System.ArgumentException("Index out of bounds.");
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static float GetAxis(string axisName) => 0f;
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; } = -2;
	}

	public sealed class Camera : Behaviour
	{
		public static Camera main => Object.FindObjectOfType<Camera>();
		/// <summary>A ray from the camera's position through the screen point (perspective, a field of view of 60 degrees).</summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float h = Mathf.Tan(60f * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			float x = (pos.x / Screen.width * 2f - 1f) * h * aspect, y = (pos.y / Screen.height * 2f - 1f) * h;
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1f)));
		}

		/// <summary>The screen point that ScreenPointToRay turns back into a ray through the world point.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float h = Mathf.Tan(60f * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((v.x / v.z / (h * aspect) + 1f) * 0.5f * Screen.width, (v.y / v.z / h + 1f) * 0.5f * Screen.height, v.z);
		}
	}

	public static class QualitySettings
	{
		static int s_level = 2;
		public static string[] names => new[] { "Low", "Medium", "High" };
		public static int GetQualityLevel() => s_level;
		public static void SetQualityLevel(int index) => s_level = Mathf.Clamp(index, 0, names.Length - 1);
	}

	public struct LayerMask
	{
		static readonly string[] s_builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>The engine's built-in layers; any other name is unknown (-1).</summary>
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_builtIn, layerName);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => System.Environment.MachineName;
		/// <summary>The machine's memory in megabytes.</summary>
		public static int systemMemorySize => (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
	}
}
