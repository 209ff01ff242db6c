// Stand-in for the Unity engine: assets and rendering holders - Texture, Material, Mesh, renderers, LOD groups
// (they hold their values and draw nothing) (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { }

	/// <summary>No pixels are kept: the size it is made with is not read here.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }

		/// <summary>True for PNG or JPEG data (of 24 bytes at least).</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			return (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') || (data[0] == 0xFF && data[1] == 0xD8);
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
