/*
 * Startup component: it fixes the frame rate, prepares the resource manager and clears its global
 * bundles, then runs a coroutine that fetches the base and patch-UI bundles alongside the bundle
 * setup, waits for all three, releases the downloads and opens the patch scene.
 */
using UnityEngine;
using System.IO;
using System.Collections;

[AddComponentMenu("")]
public class TM_StartUI : TM_OBJBase
{
    #region HardCodeDefine

    private const int m_iTargetFrameRate=60;

    #endregion

    protected override void Awake()
    {
        Application.targetFrameRate = m_iTargetFrameRate;

        TM_ResMGR.a_inst.Initialize();

        TM_ResMGR.a_inst.ClearGlobalAssetBundles();
        Partytrack.start (0, "YOUR_PARTYTRACK_APP_KEY");
        StartCoroutine(LoadPatchUI());
    }

    private IEnumerator LoadPatchUI()
    {
        // Setup Global AssetBundles
        TM_WWW vBaseAsset    =new TM_WWW(File.Exists(TM_ResMGR.a_strBaseAssetPath)? TM_ResMGR.a_strBaseAssetURL:TM_ResMGR.a_strFirstBaseAssetURL);
        TM_WWW vPatchUI      =new TM_WWW(TM_ResMGR.a_strFirstPatchUIAssetURL);

        // All three coroutines start before any yield, so they run at the same time; the yields
        // below only wait until each one has finished.
        Coroutine vAssetConfigFN    =StartCoroutine(TM_ResMGR.a_inst.InitializeAssetBundle());
        Coroutine vBaseAssetFN      =StartCoroutine(TM_ResMGR.a_inst.InitBaseAsset(vBaseAsset));
        Coroutine vPatchUIFN        =StartCoroutine(TM_ResMGR.a_inst.InitPatchUIAsset(vPatchUI));

        yield return vAssetConfigFN;
        yield return vBaseAssetFN;
        yield return vPatchUIFN;

        // The downloads are released only after the coroutines that were given them have finished.
        vBaseAsset.Dispose();
        vPatchUI.Dispose();

        vAssetConfigFN=null;
        vBaseAssetFN  =null;
        vPatchUIFN    =null;

        vBaseAsset=null;
        vPatchUI  =null;

        // The patch scene loads one frame-end after cleanup.
        yield return new WaitForEndOfFrame();

        TM_ResMGR.a_inst.LoadScene( "ui_scene_patch", null, null, Vector3.zero, Vector3.zero );
    }
}
