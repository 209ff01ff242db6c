// Stand-in for the Unity engine: audio and particles (they hold their values and play nothing) (not Unity's code).
namespace UnityEngine
{
	public sealed class AudioClip : Object { }

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public void Play() { }
	}

	public enum ParticleSystemShapeType { Sphere = 0, Cone = 4, MeshRenderer = 13, SkinnedMeshRenderer = 14 }

	public sealed class ParticleSystem : Component
	{
		bool m_shapeEnabled = true;
		ParticleSystemShapeType m_shapeType = ParticleSystemShapeType.Cone;
		MeshRenderer m_shapeMeshRenderer;
		SkinnedMeshRenderer m_shapeSkinned;
		float m_startSpeedMultiplier = 1f, m_startSizeMultiplier = 1f;

		/// <summary>Writes through to its particle system, as in the engine.</summary>
		public struct ShapeModule
		{
			readonly ParticleSystem m_ps;
			internal ShapeModule(ParticleSystem ps) { m_ps = ps; }
			public bool enabled { get => m_ps.m_shapeEnabled; set => m_ps.m_shapeEnabled = value; }
			public ParticleSystemShapeType shapeType { get => m_ps.m_shapeType; set => m_ps.m_shapeType = value; }
			public MeshRenderer meshRenderer { get => m_ps.m_shapeMeshRenderer; set => m_ps.m_shapeMeshRenderer = value; }
			public SkinnedMeshRenderer skinnedMeshRenderer { get => m_ps.m_shapeSkinned; set => m_ps.m_shapeSkinned = value; }
		}

		/// <summary>Writes through to its particle system, as in the engine.</summary>
		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }
			public float startSpeedMultiplier { get => m_ps.m_startSpeedMultiplier; set => m_ps.m_startSpeedMultiplier = value; }
			public float startSizeMultiplier { get => m_ps.m_startSizeMultiplier; set => m_ps.m_startSizeMultiplier = value; }
		}

		public ShapeModule shape => new ShapeModule(this);
		public MainModule main => new MainModule(this);
	}
}
