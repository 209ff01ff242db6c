/*
 * Fills one row of the material box with a localized name, an icon and a count, laid out
 * differently for minerals than for other kinds. ResetITEM serves the general case. ResetArenaITEM
 * fills a row with a fixed icon and a count only.
 */
using M4NetLib;
using UnityEngine;

[AddComponentMenu("TMComponent/Material Item Ctrl")]
public class TM_MaterialBoxItemCtrl : TM_SimpleComp
{
    [SerializeField]
    protected UILabel m_vName = null;
    [SerializeField]
    protected UISprite m_vIconMineral = null;
    [SerializeField]
    protected UISprite m_vIconInterface = null;
    [SerializeField]
    protected UILabel m_vCount = null;
    [SerializeField]
    protected GameObject m_vNew = null;

    public void ResetITEM(string strNameKey, string strIconKey, int iCount, TM_ResourceKind eKind, bool bMakePixelPerfect = true, int iHottimeCount = 0)
    {
        if (m_vName) m_vName.text = Localization.Get(strNameKey);
        if (m_vIconMineral)
        {
            // Minerals use their own icon widget and every other kind uses the interface widget.
            // Both receive the same sprite name, but only one of them is visible.
            m_vIconMineral.gameObject.SetActive((eKind == TM_ResourceKind.mineral) ? true : false);
            m_vIconMineral.spriteName = strIconKey;
        }
        if (m_vIconInterface)
        {
            m_vIconInterface.gameObject.SetActive((eKind == TM_ResourceKind.mineral) ? false : true);
            m_vIconInterface.spriteName = strIconKey;
            // MakePixelPerfect resizes the interface icon to the sprite's native size; callers can
            // pass false to keep the widget's set size.
            if(bMakePixelPerfect)
                m_vIconInterface.MakePixelPerfect();
        }
        if (m_vCount)
        {
            if (eKind == TM_ResourceKind.mineral)
            {
                // Mineral counts go through a magnification format key, switching to the hottime
                // variant when a nonzero hottime count is passed. Other kinds show the number
                // passed through InsertComma.
                if (iHottimeCount != 0)
                {
                    ResetFormatKEY(m_vCount, "text_key_ui_format_magnification_val_hottime", iCount, iHottimeCount);
                }
                else
                {
                    ResetFormatKEY(m_vCount, "text_key_ui_format_magnification_val", iCount);
                }
            }
            else
                m_vCount.text = InsertComma(iCount.ToString());
        }
        if (m_vNew) m_vNew.SetActive(false);
    }

    public void ResetArenaITEM(int iCount)
    {
        m_vIconMineral.gameObject.SetActive(false);
        m_vIconInterface.gameObject.SetActive(true);
        m_vNew.SetActive(false);

        // The name label is left untouched here, unlike in ResetITEM.
        ResetFormatKEY(m_vCount, "text_key_ui_format_magnification_val", iCount);
        m_vIconInterface.spriteName = "consum_att";
    }
}
