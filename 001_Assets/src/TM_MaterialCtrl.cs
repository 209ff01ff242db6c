/*
 * Swaps a renderer's materials between its originals and serialized presets while keeping the
 * original textures. Awake calls Backup, which saves the renderer's shared material array and
 * copies each original's main texture into the preset material in the same slot. ResetMaterials
 * applies one preset after refreshing its float properties, and Restore puts the saved array back.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Material Ctrl")]
public class TM_MaterialCtrl : TM_SimpleComp
{
    [SerializeField]
    protected TM_MaterialSet[] m_vPresets = null;

    protected Material[] m_vMaterials = null;
    protected Renderer m_vRenderer = null;

    protected const string m_strMainTex = "_MainTex";
    protected const string m_strDiffuse = "_Diffuse";
    /// <summary>
    /// True until the first Backup that finds a renderer. After that the preset materials are
    /// already private copies and are not cloned again.
    /// </summary>
    protected bool m_bInstantiate = true;

    public int a_iHitFX { get { return 0; } }
    public int a_iDieFX { get { return 1; } }


    protected override void Awake()
    {
        base.Awake();

        Backup();
    }

    public virtual void Backup()
    {
        m_vRenderer = GetComponent<Renderer>();
        if (m_vRenderer == null || m_vRenderer.sharedMaterials == null) 
        {
            return ;
        }

        m_vMaterials = m_vRenderer.sharedMaterials;
        for (int i = 0; i < m_vPresets.Length; ++i)
        {
            if (m_vPresets[i] != null && m_vPresets[i].a_vMaterials != null)
            {
                // Only slots present in both arrays are paired: a preset of 3 materials on a
                // renderer with 2 updates slots 0 and 1 and leaves slot 2 as authored.
                int iMax = m_vPresets[i].a_vMaterials.Length > m_vMaterials.Length ? m_vMaterials.Length : m_vPresets[i].a_vMaterials.Length;
                for (int j = 0; j < iMax; ++j)
                {
                    if (m_vPresets[i].a_vMaterials[j] != null && m_vMaterials[j] != null)
                    {
                        if (m_bInstantiate)
                        {
                            // Cloning before writing the texture keeps the change off the shared
                            // preset asset, so other objects that use the same presets are not
                            // altered.
                            m_vPresets[i].a_vMaterials[j] = Instantiate(m_vPresets[i].a_vMaterials[j]);
                        }
                        SetMainTexture(m_vPresets[i].a_vMaterials[j], GetMainTexture(m_vMaterials[j]));
                    }
                }
            }
        }
        m_bInstantiate = false;
    }

    protected Texture GetMainTexture(Material vMaterial)
    {
        // Shaders without _MainTex fall back to _Diffuse; null means neither property exists or
        // the material is missing.
        if (vMaterial == null) return null;

        if (vMaterial.HasProperty(m_strMainTex)) return vMaterial.GetTexture(m_strMainTex);
        if (vMaterial.HasProperty(m_strDiffuse)) return vMaterial.GetTexture(m_strDiffuse);

        return null;
    }

    protected void SetMainTexture(Material vMaterial, Texture vTexture)
    {
        if (vMaterial == null) return;

        if (vMaterial.HasProperty(m_strMainTex)) vMaterial.SetTexture(m_strMainTex, vTexture);
        else if (vMaterial.HasProperty(m_strDiffuse)) vMaterial.SetTexture(m_strDiffuse, vTexture);
    }

    public virtual void ResetMaterials(int iSetID)
    {
        if (m_vRenderer == null || m_vPresets == null) return;
        // An out-of-range ID or an empty preset leaves the current materials unchanged.
        if (iSetID < 0 || iSetID >= m_vPresets.Length) return;
        if (m_vPresets[iSetID] == null || m_vPresets[iSetID].a_vMaterials == null) return;

        // Properties are refreshed right before the materials are assigned, so the time property
        // records when this preset was applied.
        m_vPresets[iSetID].ResetProperties();
        m_vRenderer.sharedMaterials = m_vPresets[iSetID].a_vMaterials;
    }

    public virtual void Restore()
    {
        if (m_vRenderer != null && m_vMaterials != null)
        {
            m_vRenderer.sharedMaterials = m_vMaterials;
        }
    }
}
