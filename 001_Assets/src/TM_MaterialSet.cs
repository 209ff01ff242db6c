/*
 * Serializable data for material presets: a named float property, and a set of materials together
 * with the floats and the optional time property to write into them. TM_MaterialCtrl applies a set
 * by calling ResetProperties and then assigning a_vMaterials to a renderer.
 */
using UnityEngine;

[System.Serializable]
public class TM_MaterialProperty
{
    [SerializeField]
    protected string m_strName = null;
    [SerializeField]
    protected float m_fValue = 0.0f;

    public string a_strName { get { return m_strName; } set { m_strName = value; } }
    public float a_fValue { get { return m_fValue; } set { m_fValue = value; } }
}

[System.Serializable]
public class TM_MaterialSet
{
    [SerializeField]
    protected TM_MaterialProperty[] m_vProperties = null;
    [SerializeField]
    protected string m_strTimeProperty = null;
    [SerializeField]
    protected Material[] m_vMaterials = null;

    public Material[] a_vMaterials { get { return m_vMaterials; } }

    public void ResetProperties()
    {
        if (m_vMaterials == null) return;

        for (int i = 0; i < m_vMaterials.Length; ++i)
        {
            if (m_vMaterials[i] != null)
            {
                // The time property, when it is named and present, receives
                // Time.timeSinceLevelLoad. It is written before the custom floats, so a custom
                // property with the same name overwrites it.
                if (!string.IsNullOrEmpty(m_strTimeProperty) &&
                    m_vMaterials[i].HasProperty(m_strTimeProperty))
                {
                    m_vMaterials[i].SetFloat(m_strTimeProperty, Time.timeSinceLevelLoad);
                }

                if (m_vProperties != null)
                {
                    for (int j = 0; j < m_vProperties.Length; ++j)
                    {
                        // Entries that are null, unnamed or missing from the material are skipped
                        // for that material, so one set can hold properties used by only some of
                        // its shaders.
                        if (m_vProperties[j] != null &&
                            !string.IsNullOrEmpty(m_vProperties[j].a_strName) &&
                            m_vMaterials[i].HasProperty(m_vProperties[j].a_strName))
                        {
                            m_vMaterials[i].SetFloat(m_vProperties[j].a_strName, m_vProperties[j].a_fValue);
                        }
                    }
                }
            }
        }
    }
}
