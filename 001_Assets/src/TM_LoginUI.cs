/*
 * Runs the login screen as a chain of callbacks: account sign-in, server list fetch, server
 * choice, app version check, chart loading, then account data load and scene change. Each server
 * response handler either opens a retry/quit message box whose retry re-enters the failed step, or
 * calls the next step. The chosen server ID lives in TM_ResMGR.a_inst.a_iWorldServerID and is
 * shared with the server list UI, whose items are rebuilt from m_dicServerItems. m_bToggle tracks
 * whether the server grid is open, and m_bEnableBackButton limits the back key to the
 * server-choice phase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using SimpleJSON;

[AddComponentMenu("")]
public class TM_LoginUI : TM_UIBase 
{
	#region Localization KEY

	private const string m_strLoadServerKEY = "text_key_loading_server_list";
	private const string m_strLoadChartKEY  = "text_key_loading_chart_data";
	private const string m_strLoadUserKEY   = "text_key_loading_user_data";
	private const string m_strLoginKEY		= "text_key_loading_login";

	#endregion // Localization KEY

	#region Value

	/// <summary>
	/// Set true in EnableServerList and false in OnEnterServer, so the back key only works while
	/// the server list is shown.
	/// </summary>
	protected bool m_bEnableBackButton;
	/// <summary>
	/// True while the server grid dropdown is open; a back press then closes the grid instead of
	/// asking to quit.
	/// </summary>
	protected bool m_bToggle;

	#endregion // Value

	#region SerializeField

	[SerializeField] protected UIProgressBar m_vProgressBar	    		= null;
    [SerializeField] protected UILabel       m_vProgressLabel   		= null;
    [SerializeField] protected UILabel       m_vProgressNUM     		= null;
    [SerializeField] protected UILabel       m_vVersionNUM      		= null;
    [SerializeField] protected TM_SceneLoader m_vSceneLoader        	= null;

    [SerializeField] protected UISprite      m_vServerBackIMG   		= null;
    [SerializeField] protected GameObject    m_vServerListObj   		= null;
    [SerializeField] protected UIPanel       m_vServerPanel     		= null;
    [SerializeField] protected GameObject    m_vServerPanelBG   		= null;
    [SerializeField] protected UIGrid        m_vServerGrid      		= null;

    [SerializeField] protected TM_ServerItemCtrl m_vSelectCtrl 			= null;

	#endregion // SerializeField

	#region Variables

	/// <summary>
	/// Entries from the latest server list response, keyed by nonzero server ID; cleared and
	/// refilled on each response, including retries.
	/// </summary>
	protected Dictionary<int, TM_ServerItem> m_dicServerItems = new Dictionary<int, TM_ServerItem>();

	#endregion // Variables

	#region Virtual Functions

	protected override void Awake()
	{
		base.Awake();

		ResetVersionLabel();

		DisableServerList();

		TM_ResMGR.a_inst.a_vNetworkCtrl.CloseAllSession();
		TM_GameMGR.InitMGR();

		ShowProgressLabel( m_strLoginKEY, true );

		// The sign-in callback is named by string, so it must keep matching the
		// OnFinishFireBaseLogin method below.
		TM_AccountMGR.a_inst.InitMGR( CreateEventDelegate( this, "OnFinishFireBaseLogin" ) );
	}

	protected override void Update()
	{
		base.Update();

		// Update only drives a visible bar; GoToNEXT hides it, and ResetProgressValue is what
		// shows it again.
		if( m_vProgressBar != null && m_vProgressBar.gameObject.activeSelf == true )
		{
			// The 1.1 factor makes 0.5 show 55% and fills the bar from about 0.91 onward.
			float fValue = TM_Progress.a_inst.a_fValue * 1.1f;

			if( fValue < 0.0f )
			{
				fValue = 0.0f;
			}

			if( fValue > 1.0f )
			{
				fValue = 1.0f;
			}

			if( m_vProgressBar.value != fValue )
			{
				ResetProgressValue( fValue );
			}
		}
	}

	protected override void OnTouchBackButton()
	{
		// Acts only on the frame the Back button goes down, and only during server choice.
		if( m_bEnableBackButton == false || Input.GetButtonDown( "Back" ) == false )
		{
			return;
		}

		// A back press while the quit box is open just closes that box.
		if( m_vQuitMsgUI != null )
		{
			DestroyUI( m_vQuitMsgUI );
			CloseQuitMsgUI();
		}
		else
		{
			// With the grid closed, back asks to quit; with it open, back closes the grid through
			// the same toggle as the select control.
			if( m_bToggle == false )
			{
				// The quit button runs CloseQuitMsgUI before QuitApplication; continue only closes
				// the box.
				m_vQuitMsgUI = MessageBox(	TM_MBType.TwoButton, 
											Localization.Get( "text_key_ui_quit_game" ),
											new string[]{ "text_key_ui_continue", 
														  "text_key_ui_quit" },
											new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "CloseQuitMsgUI" ) },
																	  new EventDelegate[]{ CreateEventDelegate( this, "CloseQuitMsgUI" ), CreateEventDelegate( this, "QuitApplication" ) }
																		}, true );
			}
			else
			{
				OnClickSelectCtrl();
			}
		}
	}

	#endregion // Virtual Functions

	#region FireBase

	private void ResetProgressValue( float fValue )
	{
		if( m_vProgressBar == null )
		{
			return;
		}

		// Re-shows a hidden bar, which is how InitCHART brings it back, because Update ignores an
		// inactive bar.
		if( m_vProgressBar.gameObject.activeSelf == false )
		{
			m_vProgressBar.gameObject.SetActive( true );
		}

		if( m_vProgressNUM != null )
		{
			m_vProgressNUM.text = string.Format( "{0}%", (int)(fValue * 100.0f) );
		}

		m_vProgressBar.value= fValue;
	}

	private void ShowProgressLabel( string strKEY, bool bShow )
	{
		if( m_vProgressLabel == null )
		{
			return;
		}

		// A null or empty key hides the label, which is how callers clear it.
		if( bShow == false || string.IsNullOrEmpty( strKEY ) == true )
		{
			if( m_vProgressLabel.gameObject.activeSelf == true )
			{
				m_vProgressLabel.gameObject.SetActive( false );
			}

			return;
		}

		if( m_vProgressLabel.gameObject.activeSelf == false )
		{
			m_vProgressLabel.gameObject.SetActive( true );
		}

		ResetFormatKEY( m_vProgressLabel, strKEY );
	}

	private void OnFinishFireBaseLogin()
	{
		ShowProgressLabel( m_strLoadServerKEY, true );

		// Sends the account ID and the account type as a byte; the reply goes to
		// OnFinishServerList, and that handler's retry button re-enters this method.
		TM_APICtrl.Exec(TM_API.tm_server_list, CreateEventDelegate(this, "OnFinishServerList"), a_vAccountCtrl.a_strAccountID, (byte)a_vAccountCtrl.a_eAccountType);
	}

	private void OnFinishServerList( JSONNode vRESULT, bool bERROR, string strERROR )
	{
		ShowProgressLabel( null, false );

		// A transport error, a nonzero top-level result, a nonzero Result in the first table0 row,
		// or an empty table1 all count as failure.
		if( vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT( vRESULT, "result", -1 ) != 0 ||
			TM_JSONCtrl.GetINT( vRESULT["table0"][0], "Result", 0 ) != 0 || 
			vRESULT["table1"] == null || vRESULT["table1"].Count < 1 )
		{
			MessageBox( TM_MBType.TwoButton, 
						Localization.Get( "text_key_error_connect" ),
						new string[]{ "text_key_ui_popup_retry", 
									  "text_key_ui_quit" },
						new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "OnFinishFireBaseLogin" ) },
												   new EventDelegate[]{ CreateEventDelegate( this, "QuitApplication" ) } }, true );

			return;
		}

		m_dicServerItems.Clear();

		List< int > vRateList = new List< int >();
		List< int > vIDList	  = new List< int >();

		bool bHasItem = false;

		for( int i = 0; i < vRESULT["table1"].Count; ++i )
		{
			TM_ServerItem vItem = new TM_ServerItem();

			vItem.FromJSON( vRESULT["table1"][i] );

			// ID 0 and repeated IDs are skipped, so the first row for each ID wins.
			if( vItem.a_iID == 0 || m_dicServerItems.ContainsKey( vItem.a_iID ) == true )
			{
				continue;
			}

			m_dicServerItems.Add( vItem.a_iID, vItem );

			// Pick weight for this server, kept parallel to vIDList; status 0 or below gives 0,
			// and e.g. status 2, magnification 10 and rate 5 give 25.
			vRateList.Add( vItem.a_iStatusCode > 0 ? vItem.a_iStatusCode * vItem.a_iMagnification + vItem.a_iRate : 0 );
			vIDList.Add( vItem.a_iID );

			// With no stored server, the first listed server whose a_bHasNick is set becomes the
			// default.
			if( TM_ResMGR.a_inst.a_iWorldServerID == 0 && vItem.a_bHasNick == true )
			{
				TM_ResMGR.a_inst.a_iWorldServerID = vItem.a_iID;
			}
		}

		// A stored ID that is absent from the new list is dropped, and bHasItem then forces the
		// selection list to be shown even when there is only one server.
		if( TM_ResMGR.a_inst.a_iWorldServerID != 0 && m_dicServerItems.ContainsKey( TM_ResMGR.a_inst.a_iWorldServerID ) == false )
		{
			TM_ResMGR.a_inst.a_iWorldServerID = 0;

			bHasItem = true;
		}

		if( TM_ResMGR.a_inst.a_iWorldServerID == 0 )
		{
			// The index returned by the pick selects from vIDList, which lines up with vRateList
			// entry for entry.
			int[] vPick = TM_Util.Pick( TM_Util.ListToArray( vRateList ), 1 );

			if( vPick == null || vPick.Length < 1 )
			{
				MessageBox( TM_MBType.TwoButton, 
							Localization.Get( "text_key_error_connect" ),
							new string[]{ "text_key_ui_popup_retry", 
										  "text_key_ui_quit" },
							new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "OnFinishFireBaseLogin" ) },
													   new EventDelegate[]{ CreateEventDelegate( this, "QuitApplication" ) } }, true );

				return;
			}

			TM_ResMGR.a_inst.a_iWorldServerID = vIDList[ vPick[0] ];
		}

		// With a single server and no dropped stored ID, the client connects directly using that
		// server's URL; otherwise the player chooses from the list.
		if( bHasItem == false && m_dicServerItems.Count < 2 )
		{
			TM_APICtrl.SetURL( m_dicServerItems[ TM_ResMGR.a_inst.a_iWorldServerID ].a_strURL );

			OnEnterServer();
		}
		else
		{
			if( m_vProgressLabel != null )
			{
				m_vProgressLabel.gameObject.SetActive( false );
			}

			// The grid has to be rebuilt before OnSelectServer searches its children for the
			// stored ID.
			EnableServerList();
			// If that server has status code 0, OnSelectServer ignores it and no API URL is set
			// here.
			OnSelectServer( TM_ResMGR.a_inst.a_iWorldServerID );
		}
	}

	#endregion // FireBase
	#region Server

	private void EnableServerList()
	{
		if( m_vServerBackIMG )
		{
			m_vServerBackIMG.gameObject.SetActive( true );
		}

		if( m_vServerListObj )
		{
			m_vServerListObj.gameObject.SetActive( true );
		}

		ResetSelectCtrl();
		ResetServerGrid();

		// The list opens with the grid collapsed; only the select control is visible until it is
		// clicked.
		EnableServerGrid( false );

		m_bEnableBackButton  = true;
	}

	private void DisableServerList()
	{
		if( m_vServerBackIMG )
		{
			m_vServerBackIMG.gameObject.SetActive( false );
		}
		
		if( m_vServerListObj )
		{
			m_vServerListObj.gameObject.SetActive( false );
		}
	}

	private void ResetSelectCtrl()
	{
		// Both checks are needed: the stored ID may not be in the dictionary, and an unassigned or
		// destroyed control tests false.
		if( m_dicServerItems.ContainsKey( TM_ResMGR.a_inst.a_iWorldServerID ) && m_vSelectCtrl )
		{
			m_vSelectCtrl.ResetITEM( m_dicServerItems[TM_ResMGR.a_inst.a_iWorldServerID] );
		}
	}

	private void ResetServerGrid()
	{
		if( m_vServerGrid == null )
		{
			return;
		}

		// Old items are removed before new ones are added under the same grid transform.
		for( int i = 0; i < m_vServerGrid.transform.childCount; ++i )
		{
			DestroyUI( m_vServerGrid.transform.GetChild( i ).gameObject );
		}

		foreach( int iServerID in m_dicServerItems.Keys )
		{
			GameObject vGrid = AddDynamicUI( "Prefabs/UI/Common/ui_server_item", m_vServerGrid.transform );

			if( vGrid != null )
			{
				TM_ServerItemCtrl vCtrl = vGrid.GetComponent<TM_ServerItemCtrl>();

				if( vCtrl != null )
				{
					vCtrl.ResetITEM( m_dicServerItems[iServerID] );

					// Only the currently stored server is highlighted when the grid is built.
					if( TM_ResMGR.a_inst.a_iWorldServerID == iServerID )
					{
						vCtrl.EnableSelectSet( true );
					}
				}
			}
		}

		// Asks the NGUI grid to lay out its new children again.
		m_vServerGrid.repositionNow = true;
	}

	private void EnableServerGrid( bool bEnable )
	{
		if( m_vServerPanel )
		{
			m_vServerPanel.gameObject.SetActive( bEnable );
		}
	}

	public void OnClickSelectCtrl()
	{
		m_bToggle = !m_bToggle;

		EnableList( m_bToggle );
	}

	public void EnableList( bool bEnable )
	{
		EnableServerGrid( bEnable );

		if( m_vServerPanelBG )
		{
			m_vServerPanelBG.SetActive( bEnable );
		}
	}

	public void OnSelectServer( int iServerID )
	{
		// Finds the grid child whose item has this ID and selects it; when nothing matches,
		// nothing changes. m_vServerGrid must be assigned.
		for( int i = 0; i < m_vServerGrid.transform.childCount; ++i )
		{
			TM_ServerItemCtrl vCtrl = m_vServerGrid.transform.GetChild( i ).gameObject.GetComponent<TM_ServerItemCtrl>();

			if( vCtrl != null && vCtrl.a_vItem != null && vCtrl.a_vItem.a_iID == iServerID )
			{
				OnSelectServer( vCtrl );

				break;
			}
		}
	}

	public void OnSelectServer( TM_ServerItemCtrl vCtrl )
	{
		// Servers with status code 0 cannot be chosen, which matches their zero pick weight.
		if( vCtrl == null || vCtrl.a_vItem == null || vCtrl.a_vItem.a_iStatusCode == 0 )
		{
			return;
		}

		// Every highlight is cleared first, so exactly the chosen item ends up highlighted.
		for( int i = 0; i < m_vServerGrid.transform.childCount; ++i )
		{
			TM_ServerItemCtrl vResetCtrl = m_vServerGrid.transform.GetChild( i ).gameObject.GetComponent<TM_ServerItemCtrl>();

			if( vResetCtrl != null )
			{
				vResetCtrl.EnableSelectSet( false );
			}
		}

		m_vSelectCtrl.ResetITEM( vCtrl.a_vItem );
		vCtrl.EnableSelectSet( true );

		// A choice updates both the shared world server ID and the API base URL, so later calls go
		// to that server.
		TM_ResMGR.a_inst.a_iWorldServerID = m_vSelectCtrl.a_vItem.a_iID;
		TM_APICtrl.SetURL( m_vSelectCtrl.a_vItem.a_strURL );

		// The grid closes after a choice and the toggle state is reset to match.
		m_bToggle = false;
		EnableList( false );
	}

	public void OnEnterServer()
	{
		// The back key is turned off once the server is fixed, for the rest of the login flow.
		m_bEnableBackButton = false;

		DisableServerList();

		TM_ResMGR.a_inst.SaveLocalConfig( TM_ResMGR.a_iBundleVersion );

		CheckAppVER();
	}

	void CheckAppVER()
	{
		// Sends the trial number and the main and sub version; retry in the error box reruns this
		// method.
		TM_APICtrl.Exec( TM_API.tm_check_app_version, CreateEventDelegate(this, "OnFinishCheckAppVER"), TM_ResMGR.a_iTrialNO, TM_ResMGR.a_iMainVersion, TM_ResMGR.a_iSubVersion );
	}

	private void OnFinishCheckAppVER( JSONNode vRESULT, bool bERROR, string strERROR )
	{
		if( vRESULT == null || bERROR == true || TM_JSONCtrl.GetINT( vRESULT, "result", -1 ) != 0 )
		{
			MessageBox( TM_MBType.TwoButton, 
						Localization.Get( "text_key_error_connect" ),
						new string[]{ "text_key_ui_popup_retry", 
									  "text_key_ui_quit" },
						new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "CheckAppVER" ) },
												   new EventDelegate[]{ CreateEventDelegate( this, "QuitApplication" ) }}, true );
			return;
		}

		JSONNode vTABLE = vRESULT["table0"];

		// A missing Result reads as 0 and is therefore treated as closed.
		switch( TM_JSONCtrl.GetINT( vTABLE[0], "Result", 0 ) )
		{
		case 0:		// Close
			MessageBox( TM_MBType.TwoButton, 
						Localization.Get( "text_key_error_closed" ),
						new string[]{ "text_key_ui_popup_retry", 
									  "text_key_ui_quit" },
						new EventDelegate[][]{ new EventDelegate[]{ CreateEventDelegate( this, "CheckAppVER" ) },
												   new EventDelegate[]{ CreateEventDelegate( this, "QuitApplication" ) }}, true );
			break;

		case -1:	// Version Error
			DoVersionErrorMSG();
			break;

		case 1:		// Check Maint
			DoMaintenanceMSG();
			break;

		// Any other Result, e.g. 2, continues to chart loading.
		default:
			InitCHART();
			break;
		}
	}

	#endregion // Server

	#region Character

	private void InitCHART()
	{
		ShowProgressLabel( m_strLoadChartKEY, true );
		// The bar is shown again at 0% for chart loading.
		ResetProgressValue( 0.0f );

		TM_GlobalChartMGR.a_inst.Initialize( CreateEventDelegate( this, "OnFinishInitCHART" ) );
	}

	private void OnFinishInitCHART()
	{
	    // Moving to a coroutine is needed because the next step waits on other coroutines.
	    StartCoroutine( GoToNEXT() );
	}

	private IEnumerator GoToNEXT()
	{
		// Without a scene loader the flow stops here and the chart loading label stays shown.
		if( m_vSceneLoader == null )
		{
		    yield break;
		}

		ShowProgressLabel( m_strLoadUserKEY, true );

        // The bar is hidden during the user data load, which reports no progress.
        if( m_vProgressBar != null ) 
        {
            m_vProgressBar.gameObject.SetActive( false );
        }

        // Both coroutines start immediately and run in parallel; the waits below only ensure both
        // have finished before the target scene is chosen.
        Coroutine vLoadUserFN 	= StartCoroutine( LoadAccountDATA() );
        Coroutine vWarmingUP	= StartCoroutine( TM_ResMGR.a_inst.InitGlobalOBJs() );

        if( vLoadUserFN != null ) 
        {
			yield return vLoadUserFN;
		}
		
		if( vWarmingUP != null )
		{
			yield return vWarmingUP;
		}

		// A slot index that fails validation sends the player to character creation with the slot
		// reset to 0; a valid one goes to the town scene.
		if( a_vAccountCtrl.IsValidSLOT( a_vAccountCtrl.a_btSlotIndex ) == false )
		{
			m_vSceneLoader.a_strTargetScene = "ui_scene_character"; // First Time

			a_vAccountCtrl.ResetSlotIndex( 0 );
		}
		else
		{
			m_vSceneLoader.a_strTargetScene = "ui_castle_town01";
		}

		ShowProgressLabel( null, false );

		m_vSceneLoader.LoadScene();
		// Clearing the loader makes any repeated call stop at the null check above.
		m_vSceneLoader = null;
	}

	private IEnumerator LoadAccountDATA()
	{
		// The steps run in order: account load, then InitFCM, then the mission archive, each
		// finishing before the next starts.
		yield return StartCoroutine( a_vAccountCtrl.Load() );
	    TM_GlobalChartMGR.a_inst.InitFCM();
		yield return StartCoroutine( TM_MissionMGR.a_inst.CreateArchive() );
	}

	#endregion // Character
	#region Private Functions

	private void ResetVersionLabel()
	{
		if( m_vVersionNUM != null )
		{
			m_vVersionNUM.text = TM_ResMGR.a_strAppVersion;
		}
	}

	#endregion // Private Functions

	#region properties

	protected TM_AccountCtrl a_vAccountCtrl
	{
		// The account control is owned by the chart manager singleton, not by this screen.
		get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; }
	}

	public override bool a_bUseIAPMSG
	{
		get { return false; }
	}

	#endregion // properties
}
