// Stand-in for the Unity engine: assets and rendering holders - Texture, Material, Mesh, renderers, LOD groups
// (they hold their values and draw nothing) (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Reads the size of a PNG or JPEG image (pixels are not kept); false when the data is neither.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length;)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>Holds the properties set on it; a property exists once it has been set.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public bool HasProperty(string n) => m_props.ContainsKey(n);
		public Texture GetTexture(string n) => m_props.TryGetValue(n, out object v) ? v as Texture : null;
		public void SetTexture(string n, Texture t) => m_props[n] = t;
		public void SetFloat(string n, float v) => m_props[n] = v;
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
	}

	public sealed class Mesh : Object { }

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		public bool enabled { get; set; } = true;
		public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public Bounds localBounds { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
	}

	public sealed class LODGroup : Component
	{
		LOD[] m_lods = new LOD[0];
		public LOD[] GetLODs() => (LOD[])m_lods.Clone();
		public void SetLODs(LOD[] lods) => m_lods = (LOD[])lods.Clone();
	}
}
