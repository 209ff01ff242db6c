// Stand-in for the Standard Assets image effect BloomOptimizedEX (not its code): it keeps its settings and
// draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimizedEX : MonoBehaviour
	{
		public float threshold = 0.25f;
	}
}
