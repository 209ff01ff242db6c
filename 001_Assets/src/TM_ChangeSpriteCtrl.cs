/*
 * Chooses one entry from a serialized list of sprite properties and puts its sprite name on the
 * UISprite. AutoIndexing steps through the list once and then stays on the last entry, Random
 * picks any index, and other types use index 0. An entry's localization key, when it translates,
 * overwrites the entry's stored sprite name before that name is applied.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(UISprite))]
[AddComponentMenu("TMComponent/ChangeSprite Ctrl")]
public class TM_ChangeSpriteCtrl : TM_SimpleComp
{
    [SerializeField] protected UISprite m_vSprite = null;
    [SerializeField] protected TM_ChangeSpriteType m_eType = TM_ChangeSpriteType.none;
    [SerializeField] protected int m_iSelectIndex = 0;
    [SerializeField] protected List<TM_ChangeSpriteProperty>  m_vSpriteProperty = new List<TM_ChangeSpriteProperty>();

    public TM_ChangeSpriteCtrl()
    {
    }

    public void DoChangeSprite()
    {
        // With 3 entries, AutoIndexing uses 0, 1 and 2, and then keeps using 2 because the next
        // index is clamped to iCount - 1.
        int iCount = m_vSpriteProperty.Count;
        int idx = 0;
        switch (a_eType)
        {
            case TM_ChangeSpriteType.AutoIndexing:
                {
                    idx = m_iSelectIndex;
                    m_iSelectIndex++;

                    m_iSelectIndex = Math.Min(iCount - 1, m_iSelectIndex);

                }
                break;
            case TM_ChangeSpriteType.Random:
                {
                    // Unity's integer Range excludes the upper bound, giving 0 to iCount - 1.
                    idx = UnityEngine.Random.Range(0, iCount);
                }
                break;
        }

        // KEY값이 있을 경우 다국어 처리 
        if (false == String.IsNullOrEmpty(m_vSpriteProperty[idx].a_strSpriteNameKEY))
        {
            string strText = Localization.Get(m_vSpriteProperty[idx].a_strSpriteNameKEY);
            // A result equal to the key is treated as no translation, and the stored name is kept.
            if (false == strText.Equals(m_vSpriteProperty[idx].a_strSpriteNameKEY))
                m_vSpriteProperty[idx].a_strSpriteName = strText;
        }

        // An empty name leaves the sprite as it was.
        if (false == String.IsNullOrEmpty(m_vSpriteProperty[idx].a_strSpriteName))
            m_vSprite.spriteName = m_vSpriteProperty[idx].a_strSpriteName;
    }

    # region Properties
    public UISprite a_vSprite { get { return m_vSprite; } set { m_vSprite = value; } }
    public List<TM_ChangeSpriteProperty> a_vSpriteProperty { get { return m_vSpriteProperty; } set { m_vSpriteProperty = value; } }
    public TM_ChangeSpriteType a_eType { get { return m_eType; } set { m_eType = value; } }
    #endregion Properties
}
