/*
 * Runs the startup patch screen as a chain of callbacks: Android storage permission, network
 * reachability, a service status request, the patch list request, parallel download of the listed
 * files, and then loading of the global asset bundles. Each stage ends by calling the next stage's
 * method. Most failures show a message box whose buttons re-call the failed stage by method name,
 * or quit. m_eSTEP records the current stage so Update and the back button can act on it. The
 * download coroutines share the pending-file dictionary, the next-index counter and the error
 * flag. The newest fully stored version is saved as local config either after downloads end or
 * when the player quits mid-download.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

[AddComponentMenu("TMComponent/Patch UI")]
public class TM_PatchUI : TM_UIBase
{
  #region private variable

  // Proccess state
  private enum STEP
  {
    CheckPermission = 0,
    CheckNetwork,
    DownloadPatch,
    LoadABs,
    LoadLoginUI,
    Count,
  };

  /// <summary>
  /// Matches the TM_ResMGR loader coroutines so LoadGlobalABs can start them all from one array.
  /// </summary>
  private delegate IEnumerator LoadAB();

  /// <summary>
  /// One patch list row: the path fetched relative to m_strPathURL, the path written under the data
  /// path, and the bundle version the file belongs to.
  /// </summary>
  private class PatchItemNode
  {
    private string m_strRemotePath;
    private string m_strLocalPath;
    private int m_iVersion;

    public PatchItemNode(string strRemotePath, string strLocalPath, int iVersion)
    {
      m_strRemotePath = strRemotePath;
      m_strLocalPath = strLocalPath;
      m_iVersion = iVersion;
    }

    public string a_strRemotePath
    {
      get { return m_strRemotePath; }
    }

    public string a_strLocalPath
    {
      get { return m_strLocalPath; }
    }

    public int a_iVersion
    {
      get { return m_iVersion; }
    }
  }

  #endregion

  #region protected variable

  // Check permission
  protected const string m_strPermissionMGR = "com.bramerex.travialib.PermissionMGR";
  protected const string m_strRequestRuntimePermissionFN = "requestPermission"; // paramaters: gameObject, grantedFuncName, deniedFuncName, permissions
  protected const string m_strCheckRuntimePermissionFN = "hasPermission"; // paramaters: gameObject, grantedFuncName, deniedFuncName, permissions
  /// <summary>
  /// These method names are passed to the Java side together with this object's name, so the
  /// callback methods below must keep exactly these names.
  /// </summary>
  protected const string m_strRPGrantedFN = "OnRPGranted";
  protected const string m_strRequestRP = "RequestRP";
  protected const string m_strDisposePermissionMGR = "DisposePermissionMGR";
  protected const string m_strRequestRPDeniedFN = "OnRequestRPDenied";
  protected const string m_strCheckRPDeniedFN = "OnCheckRPDenied";
  protected static string[] m_strSDWritePermission = { "android.permission.WRITE_EXTERNAL_STORAGE" };
  protected const string m_strPermissionDeniedMSG = "text_key_permission_denied";
  protected const string m_strPermissionMSG = "text_key_permission_req";


  protected const string m_strDownloadPatch = "text_key_download_patch";
  protected const string m_strLoadABs = "text_key_loading_base_asset";

  // Patch variable
  protected const int m_iProgressNULL = -1;
  protected const int m_iCoCount = 2; // 몇 조각으로 나눌것인가?

  // Download variable
  protected const float m_fAliveTime = 5f; // 생존 체크 타임

  // Patch global and local version storage
  protected string m_strDownloadFileName;
  protected string m_strPatchRoot;
  protected string m_strPathTail;
  protected string m_strPathURL;
  /// <summary>
  /// Version reported by the patch list; a downloaded file can raise m_iLatestVersion no higher
  /// than this.
  /// </summary>
  protected int m_iStorageVersion;
  /// <summary>
  /// Starts at the installed bundle version and is the value saved as local config.
  /// </summary>
  protected int m_iLatestVersion;
  protected int m_iTotal;

  // Event delegate
  [SerializeField]
  protected EventDelegate[] m_vOnStartUI;
  [SerializeField]
  protected UIProgressBar m_vProgressBar;
  [SerializeField]
  protected UILabel m_vProgressLabel;
  [SerializeField]
  protected UILabel m_vProgressNUM;
  [SerializeField]
  protected UIProgressBar m_vDownloadBar;
  [SerializeField]
  protected UILabel m_vDownloadLabel;
  [SerializeField]
  protected UILabel m_vDownloadNUM;
  [SerializeField]
  protected UILabel m_vVersionNUM;
  [SerializeField]
  protected GameObject m_vFinishCtrl;

  #endregion

  #region private variable

  /// <summary>
  /// Holds only files not yet stored, keyed by list index. A retry can therefore skip entries
  /// already done, while m_vPatchFiles keeps the indices stable.
  /// </summary>
  private Dictionary<int, PatchItemNode> m_dicPatchFiles = new Dictionary<int, PatchItemNode>(); // <iPatchID, PatchItemNode>
  private List<PatchItemNode> m_vPatchFiles = new List<PatchItemNode>();
  private AndroidJavaClass m_vPermissionMGR;
  /// <summary>
  /// For each download coroutine, the list index it last took. CancelDownloadAndQuit reads these to
  /// find files that may be only partly written.
  /// </summary>
  private int[] m_vPatchIDs = new int[m_iCoCount];
  /// <summary>
  /// Index of the coroutine whose request TM_Progress is tracking, or m_iProgressNULL when none;
  /// only one request is tracked at a time.
  /// </summary>
  private int m_iProgressID = m_iProgressNULL;
  private int m_iPatchID;
  private bool m_bERROR;
  private STEP m_eSTEP = STEP.Count;

  #endregion

  #region MonoBehaviour functions

  /// <summary>
  /// Sets m_iLatestVersion to the installed bundle version before any patching, so a run with no
  /// patches saves an unchanged version.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();

    m_strPatchRoot = Localization.Get("text_key_cdn_root_android");
    m_iLatestVersion = TM_ResMGR.a_iBundleVersion;

    a_eAutoUpdate = TM_AutoUpdateMsgType.None;
    ResetVersionLabel();
  }

  protected override void Start()
  {
    base.Start();
    ExecDelegates(m_vOnStartUI);
  }

  /// <summary>
  /// Outside the download stage, or after a download error, any open quit box is closed first.
  /// While a download runs, the Back button toggles the quit box: a press closes an open box,
  /// otherwise it opens one offering continue or quit.
  /// </summary>
  protected override void OnTouchBackButton()
  {
    if (m_vQuitMsgUI != null)
    {
      if (m_eSTEP != STEP.DownloadPatch || m_bERROR)
      {
        DestroyUI(m_vQuitMsgUI);
        CloseQuitMsgUI();
      }
    }

    if (m_eSTEP != STEP.DownloadPatch || !Input.GetButtonDown("Back"))
    {
      return;
    }

    if (m_vQuitMsgUI != null)
    {
      DestroyUI(m_vQuitMsgUI);
      CloseQuitMsgUI();
    }
    else
    {
      m_vQuitMsgUI = MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_quit_game"),
              new string[] { "text_key_ui_continue", "text_key_ui_quit" },
              new EventDelegate[][]
          {
            new EventDelegate[] { CreateEventDelegate(this, "CloseQuitMsgUI") },
            new EventDelegate[] { CreateEventDelegate(this, "CloseQuitMsgUI"), CreateEventDelegate(this, "QuitApplication") }
          }, true);
    }
  }

  /// <summary>
  /// Releases the Java class if the permission chain never reached OnRPGranted.
  /// </summary>
  protected override void OnDestroy()
  {
    DisposePermissionMGR();
    base.OnDestroy();
  }

  #endregion

  #region private public functions

  public void PlayMovie()
  {

  }

  #endregion

  #region private managable public functions

  /// <summary>
  /// Entry point of the chain. The Java class is created once and reused by RequestRP. The Java
  /// side answers by calling OnRPGranted or OnCheckRPDenied on the object with this name.
  /// </summary>
  public void CheckRuntimePermission()
  {
    m_eSTEP = STEP.CheckPermission;
    if (m_vPermissionMGR == null)
    {
      m_vPermissionMGR = new AndroidJavaClass(m_strPermissionMGR);
    }

    m_vPermissionMGR.CallStatic(m_strCheckRuntimePermissionFN, name, m_strRPGrantedFN, m_strCheckRPDeniedFN, m_strSDWritePermission);
  }

  private void RequestRP()
  {
    m_vPermissionMGR.CallStatic(m_strRequestRuntimePermissionFN, name, m_strRPGrantedFN, m_strRequestRPDeniedFN, m_strSDWritePermission);
  }

  /// <summary>
  /// Explains the need first; the button then asks the system through RequestRP, bound by that
  /// method name.
  /// </summary>
  private void OnCheckRPDenied()
  {
    MessageBox(TM_MBType.OneButton, Localization.Get(m_strPermissionMSG),
                new string[] { "text_key_ui_ok" },
                new EventDelegate[][] {
                    new EventDelegate[] { CreateEventDelegate(this, m_strRequestRP) }
                }, false);
  }

  /// <summary>
  /// Retry asks for the permission again; quit ends the app.
  /// </summary>
  private void OnRequestRPDenied()
  {
    MessageBox(TM_MBType.TwoButton, Localization.Get(m_strPermissionDeniedMSG),
                new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                new EventDelegate[][] {
                    new EventDelegate[] { CreateEventDelegate(this, m_strRequestRP) },
                    new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
                }, true);
  }

  private void DisposePermissionMGR()
  {
    if (m_vPermissionMGR != null)
    {
      m_vPermissionMGR.Dispose();
      m_vPermissionMGR = null;
    }
  }

  /// <summary>
  /// The Java class is not needed after the grant, so it is released before the network check.
  /// </summary>
  private void OnRPGranted()
  {
    DisposePermissionMGR();
    CheckNetworkConnect();
  }

  private void CheckNetworkConnect()
  {
    m_eSTEP = STEP.CheckNetwork;
    // Only the two reachable states move on. Any other value falls through the switch, and the
    // chain stops here.
    switch (Application.internetReachability)
    {
      case NetworkReachability.NotReachable: // 인터넷 연결 불가
        #region MessageBox, TwoButton CheckNetwork, QuitApplication
        MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_network_state1"),
                new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                new EventDelegate[][]
            {
                new EventDelegate[] { CreateEventDelegate(this, "CheckNetworkConnect") },
                new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
            }, true);
        #endregion
        break;
      case NetworkReachability.ReachableViaCarrierDataNetwork: // 모바일 데이터 통신으로 연결됨
      case NetworkReachability.ReachableViaLocalAreaNetwork: // WiFi(WLAN)로 연결됨

        CheckService();
        break;
    }
  }

  private void ResetVersionLabel()
  {
    if (m_vVersionNUM != null)
    {
      m_vVersionNUM.text = TM_ResMGR.a_strAppVersion;
    }
  }

  private void CheckService()
  {
    TM_APICtrl.Exec(TM_API.tm_service_status, CreateEventDelegate(this, "OnFinishCheckService"), TM_ResMGR.a_iTrialNO);
  }

  private void OnFinishCheckService(JSONNode vRESULT, bool bERROR, string strERROR)
  {
    // A transport failure, an empty reply or a nonzero top-level result each offer a retry of the
    // status request.
    if ((vRESULT == null) || bERROR || (TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0))
    {
      #region MessageBox, TwoButton CheckService, QuitApplication
      MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_connect"),
                  new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                  new EventDelegate[][]
              {
                  new EventDelegate[] { CreateEventDelegate(this, "CheckService") },
                  new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
              }, true);
      #endregion
      return;
    }
    vRESULT = vRESULT["table0"][0];
    // A missing Flag reads as 0 and so also takes this branch.
    if(TM_JSONCtrl.GetBYTE(vRESULT, "Flag", 0) < 1)
    {
      TM_ResMGR.a_inst.RUOPQWURJFJK79875JKLJ();
    }

    // Result 0 shows the closed message and 1 shows maintenance; any other value lets patching go
    // ahead. A missing Result reads as 0.
    switch (TM_JSONCtrl.GetINT(vRESULT, "Result", 0))
    {
      case 0:
        #region MessageBox, TwoButton CheckService, QuitApplication
        MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_closed"),
                    new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                    new EventDelegate[][]
                {
                    new EventDelegate[] { CreateEventDelegate(this, "CheckService") },
                    new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
                }, true);
        #endregion
        break;
      case 1:
        #region OnMaintenanceMSG
        DoMaintenanceMSG();
        #endregion
        break;

      default:
        GetPatchList();
        break;
    }
  }

  private void GetPatchList()
  {
    TM_APICtrl.Exec(TM_API.tm_get_patch_list, CreateEventDelegate(this, "OnPatchList"),
                  TM_ResMGR.a_iBundleVersion, TM_ResMGR.a_iMainVersion, TM_ResMGR.a_iSubVersion);
  }

  private void OnAppVersionMismatch()
  {
    // Stops game time before showing the version error.
    Time.timeScale = 0f;
    DoVersionErrorMSG();
  }

  private void OnPatchList(JSONNode vRESULT, bool bERROR, string strERROR)
  {
    if ((vRESULT == null) || bERROR || (TM_JSONCtrl.GetINT(vRESULT, "result", -1) != 0))
    {
      #region MessageBox, TwoButton GetPatchList, QuitApplication
      MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_connect"),
                  new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                  new EventDelegate[][]
              {
                  new EventDelegate[] { CreateEventDelegate(this, "GetPatchList") },
                  new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
              }, true);
      #endregion
      return;
    }

    JSONNode vTable0 = vRESULT["table0"];
    // A nonzero Result in the first row stops the chain at the version error, with no download.
    int iRESULT = TM_JSONCtrl.GetINT(vTable0[0], "Result", 0);
    if (iRESULT != 0)
    {
      OnAppVersionMismatch();
      return;
    }
    m_iStorageVersion = TM_JSONCtrl.GetINT(vTable0[0], "ibundleVersion", (Int32)0);
    m_strPathTail = TM_JSONCtrl.Get(vTable0[0], "PathTail");
    // Built as URL + root + "/" + optional tail + "/"; for example, URL "base", root "root" and
    // tail "t" give "baseroot/t/".
    m_strPathURL = TM_JSONCtrl.Get(vTable0[0], "URL") + m_strPatchRoot + "/";
    if (!string.IsNullOrEmpty(m_strPathTail))
    {
      m_strPathURL += m_strPathTail + "/";
    }

    JSONNode vTable1 = vRESULT["table1"];
    m_dicPatchFiles.Clear();
    m_vPatchFiles.Clear();

    if (vTable1 != null)
    {
      // Each row adds one entry to both collections under its position, so index N in the
      // dictionary and the list is the same node.
      for (int iIndex = 0; iIndex < vTable1.Count; iIndex++)
      {
        PatchItemNode vNode = new PatchItemNode(TM_JSONCtrl.Get(vTable1[iIndex], "strRemotePath"),
            TM_JSONCtrl.Get(vTable1[iIndex], "strLocalPath"),
            TM_JSONCtrl.GetINT(vTable1[iIndex], "iVersion", 0));
        m_dicPatchFiles.Add(iIndex, vNode);
        m_vPatchFiles.Add(vNode);
      }
    }

    // With nothing to fetch, the download stage is skipped and the saved version stays as Awake
    // set it.
    if (m_vPatchFiles.Count > 0)
    {
      DownloadAfterNetworkScan();
    }
    else
    {
      LoadGlobalAssetBundles();
    }
  }

  /// <summary>
  /// Reachability is checked again before spending data. On carrier data the user picks retry,
  /// continue or quit; on a local network the download starts at once.
  /// </summary>
  private void DownloadAfterNetworkScan()
  {
    switch (Application.internetReachability)
    {
      case NetworkReachability.NotReachable: // 인터넷 연결 불가
        #region MessageBox - NetworkCheck(실패시: 메인 종료)
        MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_network_state1"),
                    new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
                    new EventDelegate[][]
                {
                    new EventDelegate[] { CreateEventDelegate(this, "DownloadAfterNetworkScan") },
                    new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") }
                }, true);
        #endregion
        break;
      case NetworkReachability.ReachableViaCarrierDataNetwork: // 모바일 데이터 통신으로 연결됨
        #region MessageBox - WarnForSpendingNetwork
        MessageBox(TM_MBType.ThreeButton, Localization.Get("text_key_ui_network_state2"),
                    new string[] { "text_key_ui_popup_retry", "text_key_ui_continue", "text_key_ui_quit" },
                    new EventDelegate[][]
                {
                    new EventDelegate[] { CreateEventDelegate(this, "DownloadAfterNetworkScan") },
                    new EventDelegate[] { CreateEventDelegate(this, "DoStartPatch") },
                    new EventDelegate[] { CreateEventDelegate(this, "QuitApplication") },
                }, true);
        #endregion
        break;
      default:
        DoStartPatch();
        break;
    }
  }

  private void DoStartPatch()
  {
    ResetFormatKEY(m_vProgressLabel, m_strDownloadPatch);
    ResetProgressValue(0f, true);

    #region StartPatch(OK)

    m_iTotal = m_vPatchFiles.Count;
    DownloadPatchFiles();
    #endregion
  }

  private void ResetDownloadValue(float fValue)
  {
    ResetProgressValue(m_vDownloadBar, m_vDownloadNUM, fValue, true);
  }

  private void ResetProgressValue(float fValue, bool bReset)
  {
    ResetProgressValue(m_vProgressBar, m_vProgressNUM, fValue, bReset);
  }

  /// <summary>
  /// With bReset the value is set directly. Otherwise the bar only moves forward and is capped at
  /// 1: a bar at 0.4 given 0.3 stays at 0.4. The label truncates, so 0.375 shows "37%".
  /// </summary>
  private void ResetProgressValue(UIProgressBar vBar, UILabel vNum, float fValue, bool bReset)
  {
    vBar.value = (bReset ? fValue : Mathf.Min(Mathf.Max(vBar.value, fValue), 1f));
    vNum.text = string.Format("{0}%", (Int32)(vBar.value * 100f));
  }

  private void EnableDownloadBar(bool bEnable)
  {
    EnableProgressBar(m_vDownloadBar, bEnable);
  }

  private void EnableProgressBar(bool bEnable)
  {
    EnableProgressBar(m_vProgressBar, bEnable);
  }

  private void EnableProgressBar(UIProgressBar vBar, bool bEnable)
  {
    vBar.gameObject.SetActive(bEnable);
  }

  private void DownloadPatchFiles()
  {
    StartCoroutine(ContinueDownload());
  }

  /// <summary>
  /// Saves a version low enough that files which may be partly written are fetched again. For
  /// example, with m_iLatestVersion 7 and slots on files of versions 5 and 6, the candidates are 4
  /// and 5, so 4 is saved if the installed bundle version is 4 or below.
  /// </summary>
  private void CancelDownloadAndQuit()
  {
    PatchItemNode vNode = null;
    int iVersion = 0;
    for (int iIndex = 0; iIndex < m_iCoCount; iIndex++)
    {
      if (m_vPatchIDs[iIndex] < 0 ||
      m_vPatchIDs[iIndex] >= m_vPatchFiles.Count)
      {
        continue;
      }
      vNode = m_vPatchFiles[m_vPatchIDs[iIndex]];
      if (vNode == null)
      {
        continue;
      }

      // A possibly partial file counts as its version minus one, never below 0.
      iVersion = vNode.a_iVersion < 1 ? 0 : vNode.a_iVersion - 1;
      if (m_iLatestVersion > iVersion)
      {
        m_iLatestVersion = iVersion;
      }
    }

    // Floors the result at the installed bundle version, so quitting never saves a version lower
    // than the app already has.
    if (m_iLatestVersion < TM_ResMGR.a_iBundleVersion)
    {
      m_iLatestVersion = TM_ResMGR.a_iBundleVersion;
    }

    TM_ResMGR.a_inst.SaveLocalConfig(m_iLatestVersion);
    QuitApplication();
  }

  // 병렬 다운로드를 수행한다.
  private IEnumerator ContinueDownload()
  {
    string strOutputPath = TM_ResMGR.a_strDataPath + "/";
    Coroutine[] vFNs = new Coroutine[m_iCoCount];

    // Also runs on a retry from the error box. Resetting m_iPatchID to 0 makes the coroutines walk
    // the list again, skipping indices already removed from m_dicPatchFiles, so only unfinished
    // files are fetched.
    m_eSTEP = STEP.DownloadPatch;
    m_bERROR = false;
    m_iProgressID = m_iProgressNULL;
    m_iPatchID = 0;

    EnableProgressBar(true);
    EnableDownloadBar(true);

    for (int iIndex = 0; iIndex < m_iCoCount; iIndex++)
    {
      vFNs[iIndex] = StartCoroutine(DownloadPatchFile(iIndex, strOutputPath));
    }

    // Waits on each coroutine in turn, so both have ended before m_bERROR is judged.
    for (int iIndex = 0; iIndex < m_iCoCount; iIndex++)
    {
      if (vFNs[iIndex] != null)
      {
        yield return vFNs[iIndex];
        vFNs[iIndex] = null;
      }
    }
    vFNs = null;

    // One failed file fails the whole batch. The box offers a retry through DownloadPatchFiles, or
    // quitting with a saved partial version.
    if (m_bERROR)
    {
      #region MessageBox, TwoButton DownloadPatchFiles, QuitApplication
      MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_error_connect"),
              new string[] { "text_key_ui_popup_retry", "text_key_ui_quit" },
              new EventDelegate[][]
          {
              new EventDelegate[] { CreateEventDelegate(this, "DownloadPatchFiles") },
              new EventDelegate[] { CreateEventDelegate(this, "CancelDownloadAndQuit") }
          }, true);
      #endregion
      EnableDownloadBar(false);
      EnableProgressBar(false);
    }
    else
    {
      #region Do LoadGlobalAssetBundle
      // Emptying both collections stops Update from driving the bars.
      m_dicPatchFiles.Clear();
      m_vPatchFiles.Clear();

      EnableDownloadBar(false);
      EnableProgressBar(false);
      LoadGlobalAssetBundles();
      #endregion
    }
  }

  // Download 코루틴
  private IEnumerator DownloadPatchFile(int iCoIndex, string strOutputPath)
  {
    Coroutine vAliveFN = null;

    // Coroutines run on the main thread, so reading and incrementing the shared m_iPatchID between
    // yields is never interleaved, and each index is taken by one coroutine. Once m_bERROR is set,
    // every coroutine stops at its next check.
    while (!m_bERROR && m_dicPatchFiles.Count > 0 && m_vPatchFiles.Count > m_iPatchID)
    {
      if (!m_dicPatchFiles.ContainsKey(m_iPatchID))
      {
        m_iPatchID++;
        continue;
      }

      PatchItemNode vNode = m_vPatchFiles[m_iPatchID];
      m_vPatchIDs[iCoIndex] = m_iPatchID;
      m_iPatchID++;

      string strURL = string.Format("{0}{1}", m_strPathURL, EscapeURL(vNode.a_strRemotePath));

      #region Download
      using (TM_WWW vWWW = new TM_WWW(strURL))
      {
        // Runs beside the request and ends it if it stalls.
        vAliveFN = StartCoroutine(CheckAlive(vWWW));

        // The first coroutine to get here while no request is tracked takes the progress tracker
        // and the filename label; other downloads go on untracked.
        if (m_iProgressID == m_iProgressNULL)
        {
          TM_Progress.a_inst.Init(0f, 1f, 0f, 1f);
          TM_Progress.a_inst.Add(vWWW);
          m_vDownloadLabel.text = Path.GetFileName(vNode.a_strRemotePath);
          m_iProgressID = iCoIndex;
        }

        yield return StartCoroutine(vWWW.WaitForWWW());

        if (vAliveFN != null)
        {
          StopCoroutine(vAliveFN);
          vAliveFN = null;
        }

        if (m_iProgressID == iCoIndex)
        {
          m_iProgressID = m_iProgressNULL;
          TM_Progress.a_inst.Clear();
        }

        // continue re-tests the loop condition, which is now false, so this coroutine ends and the
        // entry stays in m_dicPatchFiles.
        if (vWWW.a_bERROR)
        {   // 오류발생시
          m_bERROR = true;
          continue;
        }

        String outPath = string.Format("{0}{1}", strOutputPath, vNode.a_strLocalPath);
        String outFolder = Path.GetDirectoryName(outPath);

        // A directory sitting at the output file path is deleted with its contents so the file can
        // be written there.
        if (Directory.Exists(outPath))
        {
          Directory.Delete(outPath, true);
        }

        if (!Directory.Exists(outFolder))
        {
          Directory.CreateDirectory(outFolder);
        }

        // Writes the downloaded bytes to outPath through Encryptor.Compress.
        Encryptor.Compress(vWWW.a_vBytes, outPath, false);

        // Raises the version to the file's version, capped by the storage version. For example,
        // latest 3, file 5 and storage 4 give 4; a file of version 3 or lower changes nothing.
        if (m_iLatestVersion < vNode.a_iVersion)
        {
          m_iLatestVersion = vNode.a_iVersion < m_iStorageVersion ? vNode.a_iVersion : m_iStorageVersion;
        }

        // Removed only after the file is written, so m_dicPatchFiles.Count counts files still
        // pending or in flight.
        m_dicPatchFiles.Remove(m_vPatchIDs[iCoIndex]);
      }

      #endregion
    }
  }

  // 생존 체크
  private IEnumerator CheckAlive(TM_WWW vWWW)
  {
    // In each window of m_fAliveTime seconds, the progress at the start is compared with the
    // progress at the end. Any growth starts a new window; no growth disposes the request. It
    // exits quietly once the request reports an error.
    float fValue = 0f;
    float fTime = 0f;

    while (!vWWW.a_bERROR)
    {
      fValue = vWWW.a_fProgress;

      #region Check
      fTime = 0f;
      while (fTime < m_fAliveTime)
      {
        fTime += Time.deltaTime;
        yield return null;

        if (vWWW.a_bERROR)
        {
          yield break;
        }
      }

      if (fValue < vWWW.a_fProgress)
      {
        continue;
      }

      vWWW.Dispose();
      yield break;
      #endregion
    }
  }

  /// <summary>
  /// Escapes only the file name and keeps the directory part as it is with "/" appended. "dir/name"
  /// becomes "dir/" plus the escaped name, and a bare name gets no prefix.
  /// </summary>
  private string EscapeURL(string strURL)
  {
    string strPath = Path.GetDirectoryName(strURL);
    if (!string.IsNullOrEmpty(strPath))
    {
      strPath += "/";
    }
    return strPath + WWW.EscapeURL(Path.GetFileName(strURL));
  }

  #endregion

  #region private public functions - LoadABs

  private void LoadGlobalAssetBundles()
  {
    StartCoroutine(LoadGlobalABs());
  }

  private IEnumerator LoadGlobalABs()
  {
    // Saves m_iLatestVersion first: the value raised by downloads, or unchanged when nothing was
    // patched.
    TM_ResMGR.a_inst.SaveLocalConfig(m_iLatestVersion);
    ResetVersionLabel();

    LoadAB[] vLoadAB = {   new LoadAB(TM_ResMGR.a_inst.InitAtlasAsset),
                            new LoadAB(TM_ResMGR.a_inst.ReloadBaseAsset),
                            new LoadAB(TM_ResMGR.a_inst.InitDefaultAsset),
                            new LoadAB(TM_ResMGR.a_inst.InitSoundAsset),
                            new LoadAB(TM_ResMGR.a_inst.InitFXAsset),
                            new LoadAB(TM_ResMGR.a_inst.InitUIAsset),
                            new LoadAB(TM_ResMGR.a_inst.InitLoadUIAsset)};

    // Asset bundle configuration starts alongside the seven loaders and is awaited after them.
    Coroutine vAssetConfigFN = StartCoroutine(TM_ResMGR.a_inst.InitializeAssetBundle());

    Coroutine[] vLoadFN = new Coroutine[vLoadAB.Length];
    TM_Progress.a_inst.Init(0f, 1f, 0f, 1f);
    EnableProgressBar(true);
    ResetFormatKEY(m_vProgressLabel, m_strLoadABs);
    m_eSTEP = STEP.LoadABs;

    for (int iIndex = 0; iIndex < vLoadAB.Length; iIndex++)
    {
      vLoadFN[iIndex] = StartCoroutine(vLoadAB[iIndex]());
    }

    // Loaders run concurrently; waiting in array order only ends the loop after all have finished.
    for (int iIndex = 0; iIndex < vLoadFN.Length; iIndex++)
    {
      if (vLoadFN[iIndex] != null)
      {
        yield return vLoadFN[iIndex];
      }
    }

    yield return vAssetConfigFN;
    TM_Progress.a_inst.Clear();

    EnableProgressBar(false);
    // Shows the control that leads on from this screen; the patch chain ends here.
    m_vFinishCtrl.SetActive(true);

    m_eSTEP = STEP.LoadLoginUI;

    yield break;
  }

  #endregion

  /// <summary>
  /// Progress bars are refreshed every frame from TM_Progress during downloading and loading; other
  /// stages leave them alone.
  /// </summary>
  protected override void Update()
  {
    base.Update();
    switch (m_eSTEP)
    {
      case STEP.DownloadPatch:
        if (!m_bERROR && m_vPatchFiles.Count > 0)
        {
          float fValue = TM_Progress.a_inst.a_fValue;
          // Overall progress equals the finished files plus the tracked fraction. For example,
          // with 4 files, 3 still in the dictionary and the tracker at 0.5: 1 + (0.5 - 3) / 4 =
          // 0.375. Passing false keeps the bar from moving back when the tracker resets for the
          // next file.
          ResetProgressValue(1f + (fValue - m_dicPatchFiles.Count) / m_vPatchFiles.Count, false);
          ResetDownloadValue(fValue);
        }
        break;
      case STEP.LoadABs:
        // Loading progress is scaled by 1.2 and set directly, so a tracker value of 0.5 sets the
        // bar to 0.6.
        ResetProgressValue(TM_Progress.a_inst.a_fValue * 1.2f, true);
        break;
    }
  }
}
