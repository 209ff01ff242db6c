/*
 * Attaches effect parts to a mesh. ApplyFX points the shape module of each serialized particle
 * system at the given renderer so particles emit from its surface, then appends an extra material
 * to the renderer. The two overloads differ only in the renderer type and the matching shape type.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Mesh Parts Ctrl")]
public class TM_MeshPartsCtrl : TM_SimpleComp
{
    [SerializeField]
    protected ParticleSystem[] m_vParticles = null;
    [SerializeField]
    protected Material m_vMaterial = null;

    public virtual void ApplyFX(SkinnedMeshRenderer vRenderer)
    {
        if (vRenderer == null) return;

        if (m_vParticles != null)
        {
            for (int i = 0; i < m_vParticles.Length; ++i)
            {
                if (m_vParticles[i] != null)
                {
                    ParticleSystem.ShapeModule vShape = m_vParticles[i].shape;
                    // Only systems whose shape module is enabled are retargeted. ShapeModule is a
                    // struct handle whose setters write through to the particle system, so
                    // changing the local copy takes effect; the object is switched off and back on
                    // around the change.
                    if (vShape.enabled)
                    {
                        m_vParticles[i].gameObject.SetActive(false);
                        vShape.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
                        vShape.skinnedMeshRenderer = vRenderer;
                        m_vParticles[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        // Each call appends another copy of m_vMaterial, so applying twice leaves it in the list
        // twice.
        vRenderer.sharedMaterials = AddMaterial(vRenderer.sharedMaterials);
    }

    public virtual void ApplyFX(MeshRenderer vRenderer)
    {
        if (vRenderer == null) return;

        if (m_vParticles != null)
        {
            for (int i = 0; i < m_vParticles.Length; ++i)
            {
                if (m_vParticles[i] != null)
                {
                    ParticleSystem.ShapeModule vShape = m_vParticles[i].shape;
                    if (vShape.enabled)
                    {
                        m_vParticles[i].gameObject.SetActive(false);
                        vShape.shapeType = ParticleSystemShapeType.MeshRenderer;
                        vShape.meshRenderer = vRenderer;
                        m_vParticles[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        vRenderer.sharedMaterials = AddMaterial(vRenderer.sharedMaterials);
    }

    protected virtual Material[] AddMaterial(Material[] vMaterials)
    {
        // Without an extra material the array is returned unchanged.
        if (m_vMaterial == null) return vMaterials;

        // Builds a copy one longer than the input with m_vMaterial last: [A, B] becomes [A, B,
        // extra], and a null input becomes [extra].
        int iLength = vMaterials == null ? 1 : vMaterials.Length + 1;
        Material[] vResult = new Material[iLength];

        for (int i = 0; i < vResult.Length - 1; ++i)
        {
            vResult[i] = vMaterials[i];
        }
        vResult[vResult.Length - 1] = m_vMaterial;

        return vResult;
    }
}
