/*
 * Loading-screen UI that shows a progress bar and a percentage driven by a shared progress value,
 * plus one randomly chosen tooltip. Awake zeroes the bar and text, then picks a tooltip index and
 * loads that entry's atlas, first from an asset bundle file and otherwise from Resources. The
 * loaded bundle is kept in a field and unloaded with its assets when the component is destroyed.
 * Each frame, Update scales and clamps the global progress and rewrites the UI only when the value
 * has changed.
 */
using UnityEngine;
using System;
using System.IO;

[AddComponentMenu("")]
public class TM_LoadUI : TM_UIBase
{
	#region SerializeField

	[SerializeField] protected UIProgressBar m_vProgressBar	    = null;
    [SerializeField] protected UILabel       m_vProgressNUM     = null;
    [SerializeField] protected UISprite      m_vToolTipIMG      = null;
    [SerializeField] protected GameObject[]  m_vToolTipOBJ      = null;
    [SerializeField] protected string[]      m_vAtlas           = null;
    [SerializeField] protected string[]      m_vSprite          = null;

	#endregion // SerializeField

	#region Variables

	protected AssetBundle m_vAssetBundle;

	#endregion // Variables

	#region Virtual Functions

	protected override void Awake()
	{
		base.Awake();

		if( m_vProgressBar != null )
		{
			m_vProgressBar.value = 0.0f;
		}

		if( m_vProgressNUM != null )
		{
			m_vProgressNUM.text = "0%";
		}

		ResetToolTip();
	}

	protected override void OnDestroy()
	{
		if( m_vAssetBundle != null )
		{
			// Unload(true) also destroys assets loaded from the bundle, including the atlas given
			// to the tooltip sprite, so it must only run as the screen goes away.
			m_vAssetBundle.Unload( true );
			m_vAssetBundle = null;
		}

		base.OnDestroy();
	}
	protected void ResetToolTip()
	{
        if( m_vToolTipIMG == null || m_vToolTipOBJ == null || m_vAtlas == null || m_vSprite == null )
        {
            return;
        }

        // Only indexes valid in all three parallel arrays are usable, so the count is the shortest
        // length; e.g. 3 objects, 4 atlases and 2 sprites give 2.
        int vCount = m_vToolTipOBJ.Length < m_vAtlas.Length ? m_vToolTipOBJ.Length : m_vAtlas.Length;

        if( vCount > m_vSprite.Length )
        {
            vCount = m_vSprite.Length;
        }

        if( vCount < 1 )
        {
            return;
        }

        // vCount is reused here as the chosen index into all three arrays.
        vCount = TM_Util.Random( vCount );

        m_vToolTipIMG.atlas         = LoadAtlas( m_vAtlas[vCount] );
        m_vToolTipIMG.spriteName    = m_vSprite[vCount];

        // Only the chosen tooltip object is activated; the others keep their current active state.
        m_vToolTipOBJ[vCount].SetActive( true );
	}
	protected UIAtlas LoadAtlas( string strPath )
	{
		if( string.IsNullOrEmpty( strPath ) == true )
		{
		    return null;
		}

        string strFullPath = TM_ResMGR.a_inst.GetBundlePath( strPath );

        // An empty bundle path skips the bundle and falls through to Resources.
        if( string.IsNullOrEmpty( strFullPath ) == false )
        {
            m_vAssetBundle = AssetBundle.LoadFromFile( strFullPath );

            if( m_vAssetBundle != null )
            {
                // The asset inside the bundle is named by the last path segment; e.g.
                // "ui/tips/atlas_a" loads the asset "atlas_a".
                GameObject vGO = m_vAssetBundle.LoadAsset<GameObject>( Path.GetFileName( strPath ) );

                if( vGO != null ) 
                {
                    UIAtlas vAtlas = vGO.GetComponent<UIAtlas>();

                    if( vAtlas != null )
                    {
                        return vAtlas;
                    }
                }
            }
        }
        
        // Reached when there is no bundle path, no bundle, no such prefab or no UIAtlas on it; the
        // relative path is then loaded from Resources, which may also return null.
        return Resources.Load<UIAtlas>( strPath );
	}

	#endregion // Virtual Functions
    #region Update Functions

	protected override void Update()
	{
		base.Update();

		if( m_vProgressBar == null )
		{
			return;
		}

		// The 1.2 factor fills the bar before the shared progress finishes: 0.5 shows 60%, and
		// from about 0.83 onward the value is clamped to 1.
		float fValue = TM_Progress.a_inst.a_fValue * 1.2f;

		if( fValue < 0.0f )
		{
			fValue = 0.0f;
		}

		if( fValue > 1.0f )
		{
			fValue = 1.0f;
		}

		// Equal values are skipped so the label string is not rebuilt every frame; the cast
		// truncates, so 0.999 shows 99%.
		if( m_vProgressBar.value != fValue )
		{
			if( m_vProgressNUM != null )
			{
				m_vProgressNUM.text = string.Format( "{0}%", (int)(fValue * 100.0f) );
			}

			m_vProgressBar.value = fValue;
		}
	}

	#endregion // Update Functions
}
