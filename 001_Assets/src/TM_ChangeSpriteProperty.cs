/*
 * Holds one sprite name and an optional localization key; TM_ChangeSpriteCtrl reads the key and
 * may overwrite the name with its translation.
 */
using UnityEngine;

using System;

[Serializable]
public class TM_ChangeSpriteProperty
{
    [SerializeField] protected string m_strSpriteName = null;
    [SerializeField] protected string m_strSpriteNameKEY = null;

    public TM_ChangeSpriteProperty()
    {
    }

    # region Properties
    
    public string a_strSpriteName { get { return m_strSpriteName; } set { m_strSpriteName = value; } }
    public string a_strSpriteNameKEY { get { return m_strSpriteNameKEY; } set { m_strSpriteNameKEY = value; } }
    #endregion Properties
}
