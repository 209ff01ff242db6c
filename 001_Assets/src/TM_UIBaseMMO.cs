/*
 * Base UI controller for networked multiplayer scenes. It runs a shared TM_Netstick inside the
 * Unity frame loop and keeps a dictionary of character controllers keyed by unit ID. It also
 * routes broadcast session messages to per-protocol handlers. A player appears on other clients
 * through CC_ENTER: the sender packs its main character's class, gear, skills and trigger state,
 * and each receiver rebuilds a character DB and spawns a controller, answering the sender directly
 * when asked. Defend and object-action packets queued during a frame are flushed at the end of
 * that frame, in batches of 30, to the game-room session. Arena 1vs1 matching runs on a countdown
 * field that Update lowers and ArenaWaitingQueue acts on; match results then lead to stage payment
 * and scene loading through a stored stage controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using M4NetCommon;
using UnityEngine.SceneManagement;

// 네트워크 MMO 클라 베이스 클래스



	//---------------------------------------------------------------------------------------------------------------------
	[AddComponentMenu("")] public class TM_UIBaseMMO : TM_UIBaseEx
	//---------------------------------------------------------------------------------------------------------------------
	{

		/// <summary>
		/// Arena countdown with three states: negative means idle, positive is seconds left, and
		/// exactly zero means the countdown has just run out, so ArenaWaitingQueue should send the
		/// bot request. For example, a value of 5 reaches 0 after about five seconds of Update,
		/// fires one request in that frame, and then goes back to -1.
		/// </summary>
		protected float m_fArenaMatchWatingTime = -1f;
		/// <summary>
		/// Set to true when a waiting result reports no opponent and the retry countdown is armed.
		/// </summary>
		protected bool m_bArenaWaitRetry;
		/// <summary>
		/// Fee type stored by CheckArenaFee once the fee-check API coroutine has finished;
		/// ArenaStagePayment later passes it to the start-payment API.
		/// </summary>
		protected byte m_btArenaPayType;

		/// <summary>
		/// Stage controller stored by RetryArena. ArenaStart and ArenaStagePayment both do nothing
		/// while it is null.
		/// </summary>
		protected TM_StageCtrl m_vArenaStageCtrl;
		protected TM_FieldPlayerListItemCtrl m_vTargetCharCtrl ;

		/// <summary>
		/// Delegates assigned in the Inspector and run in array order by OnStartGame; null entries
		/// are skipped.
		/// </summary>
		[SerializeField] protected EventDelegate[] m_vOnStartGame;
		//-----------------------------------------------------------------------------------------------------------------
		protected TM_CharacterCtrl m_vMainChar;           // 메인 캐릭
		//-----------------------------------------------------------------------------------------------------------------

		protected TM_CharacterCtrl[] m_vCharacterBOTs;
		//-----------------------------------------------------------------------------------------------------------------
		protected TM_CharacterCtrl m_vArenaOpponent;
		//-----------------------------------------------------------------------------------------------------------------
		protected TM_Netstick m_vNetstick = new TM_Netstick();
		//-----------------------------------------------------------------------------------------------------------------
		protected Dictionary<long, TM_CharacterCtrl> m_dicCHARs = new Dictionary<long, TM_CharacterCtrl>();


		//-----------------------------------------------------------------------------------------------------------------
		protected override void Start()
		//-----------------------------------------------------------------------------------------------------------------
		{ base.Start();
			// The stick prefab is parented under m_vGameUIs and bound to m_vCamera3D, so both must
			// be usable once base.Start has returned.
			InitNetstick(); }

		//-----------------------------------------------------------------------------------------------------------------
		protected override void Update()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Stick input for the main character is processed before base.Update in each frame,
			// and only while the netstick says it can be used.
			if (m_vNetstick.CanUSE())
			{ m_vNetstick.OnUPDATE(this, m_vMainChar); }

			base.Update();

			// The countdown is clamped to exactly 0 when it crosses zero, because
			// ArenaWaitingQueue checks for equality with 0. For example, 0.01 s left minus a 0.016
			// s frame gives -0.006, which is stored as 0.
			if (m_fArenaMatchWatingTime > 0f)
			{
				m_fArenaMatchWatingTime -= Time.deltaTime;
				if (m_fArenaMatchWatingTime < 0f)
				{
					m_fArenaMatchWatingTime = 0f;
				}
			}

			// Must run after the clamp above, so a countdown that ran out in this frame fires in
			// this same frame.
			ArenaWaitingQueue();
			// Updates the battlefield idle timers of team-mates once per frame.
			CheckState();
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected override void LateUpdate()
		//-----------------------------------------------------------------------------------------------------------------
		{
			if (m_vNetstick.CanUSE())
			{ m_vNetstick.OnLateUPDATE(m_vMainChar); }

			base.LateUpdate();
			// A new SendListPacket coroutine starts in every LateUpdate. Each one waits for the
			// end of the frame and then flushes both packet queues, so packets queued during the
			// frame's updates leave together.
			StartCoroutine(SendListPacket());
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected override void EnableINPUT(bool bEnable)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Held stick state is released only when input is turned off; turning input on leaves
			// the netstick as it is.
			if (!bEnable)
			{ m_vNetstick.ReleaseALL(); }

			base.EnableINPUT(bEnable);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected override void ShowGameUIs(bool bShow)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The joystick's visibility follows the game UI's visibility.
			m_vNetstick.ResetJoystickVisible(bShow);
			base.ShowGameUIs(bShow);
		}


		//-----------------------------------------------------------------------------------------------------------------
		public override void OnSESSION_MSG(CS_BROADCASTING vMSG, CC_PROTOCOL eMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Only these four broadcast protocols are handled here. The payload in vMSG.sub is
			// cast to the type that matches the protocol, and every other protocol falls through
			// to the base handler.
			switch (eMSG)
			{
				case CC_PROTOCOL.CC_JOYCMD: OnCC_JOYCMD((CC_JOYCMD)vMSG.sub); break;
				case CC_PROTOCOL.CC_RUN_TO: OnCC_RUN_TO((CC_RUN_TO)vMSG.sub); break;
				case CC_PROTOCOL.CC_ENTER: OnCC_ENTER((CC_ENTER)vMSG.sub); break;
				case CC_PROTOCOL.CC_BATTLEFIELDINFO: OnCC_BATTLEFIELD_INFO((CC_BATTLEFIELDINFO)vMSG.sub); break;

				default: base.OnSESSION_MSG(vMSG, eMSG); break;
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		public override bool OnSessionLogin(TM_Session vHOST)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Only a game-room login needs extra work: every character except the main one is
			// removed, the main character is revived if needed, and it announces itself with a
			// broadcast CC_ENTER. The base login runs for every session type.
			switch (vHOST.a_eType)
			{
				case GROUP_TYPE.GAME_ROOM:
					{
						RemoveAllCHAR();
						// The main character is revived at its current local position and rotation
						// when a_iRevival is still below a_iNextRevival.
						if (m_vMainChar.a_iRevival < m_vMainChar.a_iNextRevival)
						{ m_vMainChar.OnRevival(false, m_vMainChar.transform.localPosition, m_vMainChar.transform.localEulerAngles); }
					}
					// SendCC_ENTER with no target broadcasts with a reply requested, so every
					// client already in the room answers with its own CC_ENTER.
					SendCC_ENTER();
					break;

				default: break;
			}

			return base.OnSessionLogin(vHOST);
		}

		//-----------------------------------------------------------------------------------------------------------------
		public override void OnCS_LEAVE_ACK(TM_Session vHOST, CS_LEAVE_ACK vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// A leave notice for the main character's own ID is ignored, so the local player is
			// never removed from the dictionary this way.
			if (m_vMainChar != null && m_vMainChar.a_lUnitID == vMSG.lUserID)
			{ return; }

			// RemoveCHAR ignores IDs that are not registered, so repeated leave notices do no
			// harm.
			RemoveCHAR(vMSG.lUserID);

			// Only the square UI tracks a real-time duel target. In any other UI, leave handling
			// ends once the character has been removed.
			TM_SquareUI vSquareUI = TM_UIBase.a_vCurrentUI as TM_SquareUI;
			if (vSquareUI == null)
			{ return; }

			// 실시간 결투 팝업 구현
			if (vMSG.lUserID == vSquareUI.a_lRTDuelTartgetID)
			{
				// The duel invite message is shown again only if the leaving user was the current
				// duel target and the duel message state is on.
				if (vSquareUI.GetStateRTDuelMessage() == true)
				{ vSquareUI.ActiveRTDuelInviteMSG(); }
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		public override void AddCS_DEFEND_REQ(CS_DEFEND_REQ vDefend)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Null packets are dropped, and so is every packet while the inherited
			// m_vDefendPackets list is null.
			if (vDefend == null || m_vDefendPackets == null)
			{ return; }

			// Queued packets wait here until the end-of-frame flush in SendCS_DEFENDLIST_REQ.
			m_vDefendPackets.Add(vDefend);
		}

		//-----------------------------------------------------------------------------------------------------------------
		public override void AddCS_OBJACTION(CS_OBJACTION vObjAction)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Same rule as for defend packets: nothing is queued while the input or the list is
			// null.
			if (vObjAction == null || m_vObjActPackets == null)
			{ return; }

			m_vObjActPackets.Add(vObjAction);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected void ClearCS_DEFEND_REQ()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Safe to call when the list was never created.
			if (m_vDefendPackets == null)
			{ return; }

			if (m_vDefendPackets.Count > 0)
			{ m_vDefendPackets.Clear(); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected void ClearCS_OBJACTION()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Safe to call when the list was never created.
			if (m_vObjActPackets == null)
			{ return; }

			if (m_vObjActPackets.Count > 0)
			{ m_vObjActPackets.Clear(); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected IEnumerator SendListPacket()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Waiting for the end of the frame lets every AddCS_DEFEND_REQ and AddCS_OBJACTION
			// made during this frame's updates reach one flush.
			yield return new WaitForEndOfFrame();

			// Defend packets are always flushed before object actions.
			SendCS_DEFENDLIST_REQ();
			SendCS_OBJACTIONLIST();
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void SendCS_DEFENDLIST_REQ()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// When the network is not usable this returns before the clear at the end, so queued
			// defend packets stay and go out in a later frame.
			if (TM_UIBase.a_bCanUseNET == false || m_vDefendPackets == null || m_vDefendPackets.Count == 0)
			{ return; }

			// With no game-room session nothing is sent, but the queue is still cleared below, so
			// those packets are discarded.
			TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM);
			if (vSession != null)
			{
				// Splits the queue into chunks of at most 30. With 65 packets, GetRange is called
				// with (0,30), (30,30) and (60,5), which sends three requests.
				int unFirstIndex = 0;
				int unMaxPacketSize = 30;
				while (unFirstIndex < m_vDefendPackets.Count)
				{
					CS_DEFENDLIST_REQ vReq = new CS_DEFENDLIST_REQ(m_vDefendPackets.GetRange(unFirstIndex, Math.Min(unMaxPacketSize, m_vDefendPackets.Count - unFirstIndex)));
					vReq.Send(vSession);

					unFirstIndex += unMaxPacketSize;
				}
			}

			// Clearing after sending keeps a packet from going out twice in the next frame.
			ClearCS_DEFEND_REQ();
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void SendCS_OBJACTIONLIST()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Same guards as the defend flush: an unusable network keeps the queue for later, and
			// an empty queue sends nothing.
			if (TM_UIBase.a_bCanUseNET == false || m_vObjActPackets == null || m_vObjActPackets.Count == 0)
			{ return; }

			// With no game-room session the queue is still cleared below, so those actions are
			// discarded.
			TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM);
			if (vSession != null)
			{
				// One message object is reused. Each queued action is turned into its wire form
				// with Make(), and the message is sent and emptied every 30 entries.
				CS_OBJACTIONLIST vObjActionList = new CS_OBJACTIONLIST();
				int iCnt = 0;
				int unMaxPacketSize = 30;
				while (iCnt < m_vObjActPackets.Count)
				{
					vObjActionList.lstObjAction.Add(m_vObjActPackets[iCnt].Make());
					iCnt++;
					// With 65 actions, sends happen after the 30th and 60th entries, and the
					// remaining 5 go out after the loop. With exactly 60, the list is empty after
					// the loop, so no empty message is sent.
					if (iCnt % unMaxPacketSize == 0)
					{
						vObjActionList.Send(vSession);
						vObjActionList.lstObjAction.Clear();
					}
				}

				// Sends the final partial batch.
				if (vObjActionList.lstObjAction.Count > 0)
				{ vObjActionList.Send(vSession); }
			}

			ClearCS_OBJACTION();
		}

		//-----------------------------------------------------------------------------------------------------------------
		public void NotifyList(TM_NotifyType eTYPE, long lUserID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Join and Quit notices reach the game panel only in a play UI that has one; anywhere
			// else they are ignored.
			TM_PlayUI vPlayUI = (TM_UIBase.m_vCurrentUI as TM_PlayUI);
			if (null == vPlayUI || null == vPlayUI.a_vGamePanel)
			{ return; }

			vPlayUI.a_vGamePanel.Notify(eTYPE, lUserID);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnStartGame()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// If no delegate array is set, this returns early, and the main character's gauge
			// position is not reset either.
			if (m_vOnStartGame == null)
			{ return; }

			for (int k = 0; k < m_vOnStartGame.Length; k++)
			{
				if (m_vOnStartGame[k] != null)
				{ m_vOnStartGame[k].Execute(); }
			}

			// The gauge position is reset after the start delegates have run.
			if (m_vMainChar != null && m_vMainChar.a_vDynamicGaugeCtrl != null)
			{ m_vMainChar.a_vDynamicGaugeCtrl.ResetPosition(m_vMainChar); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_ENTER(CC_ENTER vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// CC_ENTER is ignored until the main character exists, and also when it carries the
			// main character's own ID.
			if (m_vMainChar == null || m_vMainChar.a_lUnitID == vMSG.m_lUnitID)
			{ return; }

			// A fresh character DB is built from the class chart row for the sender's class ID.
			TM_CharacterDB vDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, vMSG.m_iClassID));

			// Any existing controller with this ID is removed first, so a repeated enter replaces
			// the character instead of leaving a stale one.
			RemoveCHAR(vMSG.m_lUnitID);

			// Hook for subclasses to adjust the DB's core level; the base version does nothing.
			RevCoreLevel(vDB);

			// Inventory and skills are cleared so the DB holds only the gear and skills carried in
			// the message.
			vDB.ClearInventory();
			vDB.ClearCharSkill();

			// Each item is rebuilt from its chart data and then given the sender's transcendence,
			// reinforce, upgrade, grade and options. Items whose chart data cannot make a gear
			// item are skipped.
			foreach (CC_ITEM vINFO in vMSG.m_vITEMs)
			{
				TM_GearItem vGearItem = TM_ItemBase.CreateItem<TM_GearItem>(TM_GlobalChartMGR.a_inst.GetData<TM_ItemData>(TM_ChartType.Item, vINFO.m_iItemID));
				if (vGearItem != null)
				{
					vGearItem.a_iTranscendence = vINFO.m_iTranscendence;
					vGearItem.a_iReinforce = vINFO.m_iReinforce;
					vGearItem.a_iUpgrade = vINFO.m_iUpgrade;
					vGearItem.a_eGrade = (TM_ItemGradeType)vINFO.m_btGrade;
					// Option IDs and rates are paired by index up to the shorter of the two lists.
					// For example, 3 option IDs with 2 rates apply 2 options.
					for (int k = 0; k < vINFO.m_iOption.Count && k < vINFO.m_fOptionRate.Count; k++)
					{
						TM_ItemOptionData vOpData = TM_GlobalChartMGR.a_inst.GetOption(vINFO.m_iOption[k]);
						TM_ItemOptionBase vOpBase = TM_ItemOptionBase.CopyOption<TM_ItemOptionBase>(vOpData, vGearItem.a_vItemData, vINFO.m_fOptionRate[k]);
						// Only the first option for each stat type is kept; later options with the
						// same stat type are skipped.
						if (!vGearItem.a_dicItemOptions.ContainsKey(vOpData.a_eStatType))
						{ vGearItem.a_dicItemOptions.Add(vOpData.a_eStatType, vOpBase); }
					}

					// The item skill and stats are computed after the options are attached, so the
					// options count toward them.
					vGearItem.CreateItemSkill();
					vGearItem.UpdateSTATs();

					// Each rebuilt item is added to the inventory and then equipped.
					vDB.AddITEM(vGearItem, false);
					vDB.EquipGEAR(vGearItem);
				}
			}

			// Skills are rebuilt the same way, from chart data and the levels that were sent.
			foreach (CC_SKILL vINFO in vMSG.m_vSKILLs)
			{
				TM_CharSkillBase vCharSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, vINFO.m_iSkillID));
				if (vCharSkill != null)
				{
					// Levels are copied only when the message has some; otherwise a_iSkillLevel
					// keeps whatever CreateSkill set.
					if (vINFO.m_vLevels.Count > 0)
					{
						vCharSkill.a_iSkillLevel = new int[vINFO.m_vLevels.Count];

						for (int k = 0; k < vINFO.m_vLevels.Count; k++)
						{ vCharSkill.a_iSkillLevel[k] = vINFO.m_vLevels[k]; }
					}

					vCharSkill.a_IsEquip = vINFO.m_bEquip;
					// Marked as learned because SendCC_ENTER includes only skills whose
					// a_IsLearning is true.
					vCharSkill.a_IsLearning = true;
					vCharSkill.UpdateSTATs();

					vDB.AddSKILL(vCharSkill, true);

					if (vINFO.m_bEquip)
					{ vDB.EquipSkill(vCharSkill); }
				}
			}

			// DB stats are recomputed once, after all gear and skills are in place.
			vDB.UpdateSTATs();

			// The spawn point defaults to the origin. In arena, plunder and battlefield stages,
			// the team byte indexes the stage's bot data list; for example, team 1 spawns at
			// a_vStageBotData[1] if the list has at least two entries.
			Vector3 vPos = Vector3.zero;
			Vector3 vRot = Vector3.zero;
			TM_PlayUI vPlayUI = (TM_UIBase.m_vCurrentUI as TM_PlayUI);
			if (null != vPlayUI)
			{
				switch (vPlayUI.a_eStageType)
				{
					case TM_StageType.arena:
					case TM_StageType.plunder:
					case TM_StageType.battlefield:
					{
						TM_StageDB vStageDB = vDB.GetStageDB(TM_ResMGR.a_inst.a_iCurrentStageID);
						TM_TeamType vTeam = (TM_TeamType)vMSG.m_btTEAM;
						if (vStageDB.a_vStageData.a_vStageBotData != null && (int)vTeam < vStageDB.a_vStageData.a_vStageBotData.Count)
						{
							vPos = vStageDB.a_vStageData.a_vStageBotData[(int)vTeam].a_vPosition;
							vRot = vStageDB.a_vStageData.a_vStageBotData[(int)vTeam].a_vRotation;
						}
					}
					break;

					default:
					break;
				}
			}

			// m_bReply is passed through to CreateUnit, so a character announcing its first entry
			// is created differently from one answering an earlier announcement.
			TM_CharacterCtrl vCHAR = (CreateUnit(vDB, null, TM_UnitType.Char, Vector3.zero, vPos, vRot, vMSG.m_bReply) as TM_CharacterCtrl);
			if (vCHAR != null)
			{
				vCHAR.a_eTriggerUnitTYPE = TM_TriggerUnitType.Char;
				vCHAR.a_eNetHostTYPE = TM_NetOBJType.Char;
				vCHAR.a_lUnitID = vMSG.m_lUnitID;
				vCHAR.a_bIsAutoUNIT = vMSG.m_bAuto;
				vCHAR.a_vTeam = vMSG.m_btTEAM;
				// When a_bCannotBeTeamWithMonster is set, the character is an ally if its team
				// equals the main character's team. Otherwise team 0 is an enemy and any other
				// team is an ally; for example, team 2 with the flag off gives alliance.
				vCHAR.a_eRelationType = TM_UIBase.a_bCannotBeTeamWithMonster ? (vCHAR.a_vTeam == m_vMainChar.a_vTeam) ? TM_RelationType.alliance : TM_RelationType.enemy : (vMSG.m_btTEAM == 0) ? TM_RelationType.enemy : TM_RelationType.alliance;
				vCHAR.a_strGuildName = vMSG.m_strGuildName;
				vCHAR.a_iGuildSymbolID = vMSG.m_iGuildSymbolID;
				vCHAR.a_strNickName = vMSG.m_strNickName;
				vCHAR.a_iKILL = vMSG.m_iKillCount;
				vCHAR.a_iDEATH = vMSG.m_iDeathCount;
				vCHAR.a_lDAMAGE = vMSG.m_lDamage;
				// Unit state from the message is applied before registration, so the IsDead check
				// below sees the state that was sent.
				vCHAR.OnCC_UNIT_DATA(vMSG.m_vDATA, true);

				// Registering sends a Join notice to the play UI's game panel.
				RegCHAR(vCHAR);

				// A character that is already dead on arrival is put straight into its dead
				// animation.
				if (vCHAR.IsDead())
				{ vCHAR.ResetAnimation(TM_AnimatableUnit.m_iAnimDead, -1); }

				if (vCHAR.a_vDynamicGaugeCtrl)
				{
					vCHAR.a_vDynamicGaugeCtrl.a_strNickname = vCHAR.a_strNickName;
					// The exact type is compared, so subclasses of these two UIs do not get the
					// guild info set here.
					if (TM_UIBase.m_vCurrentUI.GetType() == typeof(TM_SquareUI) || TM_UIBase.m_vCurrentUI.GetType() == typeof(TM_PlayUI))
					{ vCHAR.a_vDynamicGaugeCtrl.ResetGuildInfo(vCHAR.a_strGuildName, vCHAR.a_iGuildSymbolID, true); }

					// Gauge setup depends on the stage: subjugate hides the symbol, team stages
					// color the gauge by team, arena also sets up the bot UI and rating, and
					// mission hides the guild info.
					if (null != vPlayUI)
					{
						switch (vPlayUI.a_eStageType)
						{
							case TM_StageType.subjugate:
							vCHAR.a_vDynamicGaugeCtrl.a_UseSymbol = false;
							break;

							case TM_StageType.battlefield:
							case TM_StageType.plunder:
							case TM_StageType.realtimeduel:
							vCHAR.a_vDynamicGaugeCtrl.ResetTeamColor(vMSG.m_btTEAM);
							break;

							case TM_StageType.arena:
							vCHAR.a_vDynamicGaugeCtrl.ResetTeamColor(vMSG.m_btTEAM);
							if (vPlayUI.a_vGamePanel != null)
							{
								vPlayUI.a_vGamePanel.ResetBotUI(vCHAR, 0);
								vPlayUI.a_vGamePanel.InitArenaSetting(vCHAR.a_vCharacterDB.a_vAverageRating);
							}
							break;

							case TM_StageType.mission:
							vCHAR.a_vDynamicGaugeCtrl.ResetGuildInfo(vCHAR.a_strGuildName, vCHAR.a_iGuildSymbolID, false);
							break;
						}
					}
				}

				// Direction and position are taken from the spawned transform, and network-driven
				// movement is turned on for this remote character.
				vCHAR.a_vNetstick.InitDIR(vCHAR.transform.rotation, vCHAR.transform.position);
				vCHAR.a_vNetstick.ResetUseNET(true);

				// Triggers are replayed before actions, and actions are replayed with bDoAction
				// false, so the sender's trigger state is rebuilt without running the actions
				// again.
				foreach (CC_CHAR_TRIGGER vTRIGGER in vMSG.m_vTRIGGERs)
				{ OnCC_TRIGGER(vCHAR, vTRIGGER.m_vTrigger, vTRIGGER.m_iTriggerID); }

				foreach (CC_CHAR_ACTION vACTION in vMSG.m_vACTIONs)
				{ OnCC_ACTION(vCHAR, vACTION.m_vAction, vACTION.m_iActionID, false); }

				// 돌려주면 나 보낸 사람에게만 보내는 메시지
				if (vMSG.m_bReply == true)
				{ vCHAR.OnFirstEnter(); }

				// After setup, the position of the new character is sent with SendCC_FIXLOCATION.
				vCHAR.SendCC_FIXLOCATION();
			}

			// Handshake: a newcomer broadcasts CC_ENTER with m_bReply true. Each receiver spawns
			// it and then sends its own CC_ENTER, aimed only at the newcomer, with m_bReply false,
			// so the newcomer spawns that receiver without replying again. Battlefield kill info
			// goes along with the reply.
			if (vMSG.m_bReply == true)
			{
				SendCC_ENTER(vMSG.m_lUnitID);
				SendCC_BATTLE_INFO(vMSG.m_lUnitID);
			}
		}

		// 전장 킬 상황 보여주기
		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_BATTLEFIELD_INFO(CC_BATTLEFIELDINFO vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Handles the battlefield info message, which SendCC_BATTLE_INFO builds, on the
			// receiving side.
			TM_PlayUI vPlayUI = (TM_UIBase.m_vCurrentUI as TM_PlayUI);
			if (null == vPlayUI || null == vPlayUI.a_vGamePanel || null == vPlayUI.a_vGamePanel.a_vBattlefieldPlayerListCtrl)
			{ return; }

			// Index 0 holds blue and index 1 holds red, matching how SendCC_BATTLE_INFO reads
			// these arrays.
			int[] iTeamKillCount = new int[2] { vMSG.m_iTeamBlueKill, vMSG.m_iTeamRedKill };
			int[] iKillCount = new int[2] { vMSG.m_iBlueKill, vMSG.m_iRedKill };
			vPlayUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.a_iTeamKillCount = iTeamKillCount;
			vPlayUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.a_iKillCount = iKillCount;
			// The gauge is re-initialised after both arrays are replaced, so it shows the received
			// counts.
			vPlayUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.Init();
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_FIXLOCATION(CC_FIXLOCATION vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Location fixes for unregistered characters are ignored.
			TM_CharacterCtrl vCHAR = FindCHAR(vMSG.m_lUnitID);
			if (null == vCHAR)
			{ return; }

			vCHAR.OnCC_FIXLOCATION(vMSG);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_ARENAGIVEUP(CC_ARENAGIVEUP vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			TM_PlayUI vPlayUI = (TM_UIBase.m_vCurrentUI as TM_PlayUI);
			if (null == vPlayUI) { return; }

			// The local player wins when the unit that gave up is anyone other than the main
			// character.
			bool bPvpWinFlag = (m_vMainChar.a_lUnitID == vMSG.m_lUnitID ? false : true);

			vPlayUI.a_bPvpWinFlag = bPvpWinFlag;

			// The endpvp trigger runs after the win flag is set, so it can read the result.
			TM_GameMGR.a_inst.DoTRIGGER(TM_TriggerType.endpvp, this);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_JOYCMD(CC_JOYCMD vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Commands for units that cannot be found are dropped, which is why SendCC_ENTER sends
			// CC_ENTER before the first joystick command.
			TM_AnimatableUnit vUnit = FindUNIT<TM_AnimatableUnit>((TM_UnitType)vMSG.m_btUnitTYPE, vMSG.m_lUnitID);
			if (vUnit == null)
			{ return; }

			vUnit.OnCC_JOYCMD(this, vMSG);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_RUN_TO(CC_RUN_TO vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The moving unit is looked up by type and ID; an unknown mover ends the handler.
			TM_UnitBase vUnit = FindUNIT<TM_UnitBase>((TM_UnitType)vMSG.m_btUnitType, vMSG.m_lUnitID);
			if (vUnit == null)
			{ return; }

			TM_AnimatableUnit vGoal = FindUNIT<TM_AnimatableUnit>((TM_UnitType)vMSG.m_btGoalType, vMSG.m_lGoalID);
			// a_bRunTO is cleared before the goal is checked, so a message with an unknown goal
			// just stops any run in progress.
			vUnit.a_bRunTO = false;
			if (vGoal == null)
			{ return; }

			// The unit is moved to the sender's position before it starts running, so its path
			// starts from the same point on both clients.
			vUnit.RevPOS(vMSG.m_fPosX, vMSG.m_fPosY, vMSG.m_fPosZ);

			vUnit.RunTO(vGoal);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_ACTION(TM_OBJBase vHOST, CC_ACTION vMSG, int iActionID, bool bDoAction)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// A null host is ignored.
			if (vHOST == null)
			{ return; }

			// A trigger controller is created on demand, except when the message is only a
			// deletion and there is no controller to delete from.
			TM_TriggerCtrl vTriggerCtrl = vHOST.a_vTriggerCtrl;
			if (vTriggerCtrl == null)
			{
				if (vMSG.m_bDeleted)
				{ return; }

				vTriggerCtrl = vHOST.InitTriggerCtrl();
			}

			// vHOST is replaced by the host named in the message, so the controller stays the
			// original host's while the action is given the resolved host, which can be null.
			vHOST = FindNetObjHOST((TM_NetOBJType)vMSG.m_btNetHostTYPE, vMSG.m_lNetHostID);

			vTriggerCtrl.OnCC_ACTION(vMSG, vHOST, iActionID, bDoAction);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void OnCC_TRIGGER(TM_OBJBase vHOST, CC_TRIGGER vMSG, int iTriggerID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// A null host is ignored.
			if (vHOST == null)
			{ return; }

			// Same on-demand creation rule as OnCC_ACTION, but the host is not looked up again
			// here.
			TM_TriggerCtrl vTriggerCtrl = vHOST.a_vTriggerCtrl;
			if (vTriggerCtrl == null)
			{
				if (vMSG.m_bDeleted)
				{ return; }

				vTriggerCtrl = vHOST.InitTriggerCtrl();
			}

			vTriggerCtrl.OnCC_TRIGGER(vMSG, iTriggerID);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void SendCC_ENTER(long lTargetID = 0)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// lTargetID 0 broadcasts with a reply requested. A nonzero ID sends only to that user,
			// with no reply requested.
			if (m_vMainChar == null)
			{ return; }

			TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM);

			if (vSession == null)
			{ return; }
			
			// When the main character has a trigger controller, the message is built by its
			// ToCC_ENTER; otherwise it carries only the unit data.
			CC_ENTER vMSG = (m_vMainChar.a_vTriggerCtrl == null) ? new CC_ENTER(m_vMainChar.GetCC_UNIT_DATA()) : m_vMainChar.a_vTriggerCtrl.ToCC_ENTER(m_vMainChar);

			TM_CharacterDB vDB = m_vMainChar.a_vCharacterDB;
			TM_Guild vGuild = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild;
			int iDeletedSecond = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_iDeletedSecond;
			// The guild name and symbol are sent only when a guild exists and a_iDeletedSecond is
			// 0; otherwise the values are an empty string and -1.
			vMSG.m_strGuildName = (vGuild == null) ? string.Empty : (iDeletedSecond == 0) ? vGuild.a_strGuildName : string.Empty;
			vMSG.m_iGuildSymbolID = (vGuild == null) ? -1 : (iDeletedSecond == 0) ? vGuild.a_iSymbolID : -1;
			vMSG.m_strNickName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
			vMSG.m_iKillCount = m_vMainChar.a_iKILL;
			vMSG.m_iDeathCount = m_vMainChar.a_iDEATH;
			vMSG.m_lDamage = m_vMainChar.a_lDAMAGE;
			
			// The main character takes the session's team before m_btTEAM is written below, and
			// its gauge color is updated to match.
			if (m_vMainChar.a_vTeam != vSession.a_btTEAM)
			{
				m_vMainChar.a_vTeam = vSession.a_btTEAM;
				if (m_vMainChar.a_vDynamicGaugeCtrl)
				{ m_vMainChar.a_vDynamicGaugeCtrl.ResetTeamColor(vSession.a_btTEAM); }
			}



			vMSG.m_iClassID = vDB.a_vClassData.a_iID;
			vMSG.m_lUnitID = m_vMainChar.a_lUnitID;			// 메인화면 부터 들어가는 녀석은 몰고가야할 인원의 숫자가 있는데 일단 단일인원의 UID로 채움
			vMSG.m_btTEAM = m_vMainChar.a_vTeam;
			// Replies carry false so the receiver does not answer again; see the handshake in
			// OnCC_ENTER.
			vMSG.m_bReply = (lTargetID > 0) ? false : true;
			vMSG.m_bAuto = m_vMainChar.a_isAutoPlay;

			// Walks every equip part from weapon up to, but not including, count; empty slots are
			// skipped.
			for (TM_EquipPart vPart = TM_EquipPart.weapon; vPart < TM_EquipPart.count; vPart++)
			{
				TM_GearItem vGear = vDB.GetGearItem(vPart);
				if (vGear != null)
				{
					CC_ITEM vINFO = new CC_ITEM();
					vINFO.m_iItemID = vGear.a_vItemData.a_iID;
					vINFO.m_btGrade = (byte)vGear.a_eGrade;
					vINFO.m_iTranscendence = vGear.a_iTranscendence;
					vINFO.m_iReinforce = vGear.a_iReinforce;
					vINFO.m_iUpgrade = vGear.a_iUpgrade;
					// Option IDs and rates are added in the same order, so OnCC_ENTER can pair
					// them by index.
					foreach (TM_ItemOptionBase vOp in vGear.a_dicItemOptions.Values)
					{
						vINFO.m_iOption.Add(vOp.a_vItemOptionData.a_iID);
						vINFO.m_fOptionRate.Add(vOp.a_fOptionRating);
					}
					vMSG.m_vITEMs.Add(vINFO);
				}
			}

			// Only learned skills are sent, each with its equipped flag taken from the DB and its
			// per-level array.
			foreach (TM_CharSkillBase vSkill in vDB.a_dicSKILLs.Values)
			{
				if (vSkill != null && vSkill.a_IsLearning)
				{
					CC_SKILL vINFO = new CC_SKILL();
					vINFO.m_iSkillID = vSkill.a_vCharSkillData.a_iID;
					vINFO.m_bEquip = vDB.IsEquippedSkills(vSkill);
					if (vSkill.a_iSkillLevel != null)
					{
						for (int k = 0; k < vSkill.a_iSkillLevel.Length; k++)
						{ vINFO.m_vLevels.Add(vSkill.a_iSkillLevel[k]); }
					}

					vMSG.m_vSKILLs.Add(vINFO);
				}
			}

			// The message is broadcast, or sent to one user, through the game-room session.
			vSession.SendCS_BROADCASTING(lTargetID, vMSG);

			// The current joystick command goes out after CC_ENTER, because OnCC_JOYCMD drops
			// commands for units the receiver has not created yet.
			m_vNetstick.SendCC_JOYCMD(m_vMainChar);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void SendCC_BATTLE_INFO(long lTargetID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Works only in a play UI that has a game panel, and sends only in battlefield stages;
			// other stage types send nothing.
			TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
			if (vPlayUI == null || vPlayUI.a_vGamePanel == null) { return; }

			TM_StageType stageType = vPlayUI.a_vGamePanel.a_vStageType;

			switch (stageType)
			{
				case TM_StageType.battlefield:
				{
					TM_Session vSession = CheckSession(GROUP_TYPE.GAME_ROOM);
					if (vSession == null)
					{ return; }

					// Index 0 is blue and index 1 is red; both arrays must have at least two
					// entries.
					int[] iTeamKillCount = vPlayUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.a_iTeamKillCount;
					int[] iKillCount = vPlayUI.a_vGamePanel.a_vBattleFieldTeamGaugeCtrl.a_iKillCount;					
					CC_BATTLEFIELDINFO vMSG = new CC_BATTLEFIELDINFO();

					vMSG.m_iTeamBlueKill = iTeamKillCount[0];
					vMSG.m_iTeamRedKill = iTeamKillCount[1];
					vMSG.m_iBlueKill = iKillCount[0];
					vMSG.m_iRedKill = iKillCount[1];

					vSession.SendCS_BROADCASTING(lTargetID, vMSG);
				}
				break;
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void InitMainChar(Vector3 vPOS, Vector3 vROT)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Old bot characters are dropped before the main character is created.
			m_vCharacterBOTs = null;

			// The account's character DB is used, and vPOS is passed as both position arguments.
			m_vMainChar = (CreateUnit(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetCharacterDB(), null, TM_UnitType.Char, vPOS, vPOS, vROT, true) as TM_CharacterCtrl);

			TM_PlayUI vPlayUI = TM_UIBase.m_vCurrentUI as TM_PlayUI;

			if (m_vMainChar != null)
			{
				// The account serial number becomes the unit ID. It is the key in m_dicCHARs and
				// the ID sent in CC_ENTER.
				m_vMainChar.a_lUnitID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO;
				m_vMainChar.a_eTriggerUnitTYPE = TM_TriggerUnitType.Main;
				m_vMainChar.a_eNetHostTYPE = TM_NetOBJType.Char;
				// The main character shares this UI's netstick, which Update and LateUpdate drive.
				m_vMainChar.ResetNetstick(m_vNetstick);
				m_vMainChar.ResetHostID();
				m_vMainChar.a_strNickName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName;
				m_vMainChar.a_strGuildName = (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null) ? string.Empty : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
				m_vMainChar.a_iGuildSymbolID = (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild == null) ? -1 : TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID;

				// The main character is registered like any other, so FindCHAR and the Join notice
				// also cover the local player.
				RegCHAR(m_vMainChar);

				// Square UI: name and guild are shown. Any other UI that is not a play UI: the
				// gauge is removed. Play UI: the stage type decides whether the symbol is hidden,
				// the gauge is team-colored, or the gauge is removed.
				if (m_vMainChar.a_vDynamicGaugeCtrl)
				{
					if (TM_UIBase.m_vCurrentUI.GetType() == typeof(TM_SquareUI))
					{
						m_vMainChar.a_vDynamicGaugeCtrl.a_strNickname = m_vMainChar.a_strNickName;
						m_vMainChar.a_vDynamicGaugeCtrl.ResetGuildInfo(m_vMainChar.a_strGuildName, m_vMainChar.a_iGuildSymbolID, true);
					}
					else if (vPlayUI == null)
					{
						// SendMessage calls the method with this name on the gauge's GameObject
						// components. The field is then set to null so later code skips the gauge.
						m_vMainChar.a_vDynamicGaugeCtrl.SendMessage("ExeuteDeleteDelegate");
						m_vMainChar.a_vDynamicGaugeCtrl = null;
					}
					else
					{
						m_vMainChar.a_vDynamicGaugeCtrl.a_strNickname = m_vMainChar.a_strNickName;
						m_vMainChar.a_vDynamicGaugeCtrl.ResetGuildInfo(m_vMainChar.a_strGuildName, m_vMainChar.a_iGuildSymbolID, true);

						switch (vPlayUI.a_eStageType)
						{
							case TM_StageType.subjugate: 
							case TM_StageType.territory:
							m_vMainChar.a_vDynamicGaugeCtrl.a_UseSymbol = false;
							break;

							case TM_StageType.battlefield:
							case TM_StageType.arena:
							case TM_StageType.plunder:
							case TM_StageType.duel:
							case TM_StageType.realtimeduel:
							m_vMainChar.a_vDynamicGaugeCtrl.ResetTeamColor(m_vMainChar.a_vTeam);
							break;

							// In stage types not listed above, the main character gets no gauge at
							// all.
							default:
							m_vMainChar.a_vDynamicGaugeCtrl.ResetGuildInfo(m_vMainChar.a_strGuildName, m_vMainChar.a_iGuildSymbolID, false);
							m_vMainChar.a_vDynamicGaugeCtrl.SendMessage("ExeuteDeleteDelegate");
							m_vMainChar.a_vDynamicGaugeCtrl = null;
							break;
						}
					}
				}

				// Animation events from the cutscene controller are turned on for the main
				// character.
				m_vMainChar.a_vCutsceneCtrl.ResetUseAnimEvent(true);
			}

			// The 3D camera follows the main character.
			m_vCamera3D.SetCamTarget(m_vMainChar);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void InitNetstick()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// If the stick prefab fails to load, the netstick keeps no joystick controller or
			// camera.
			GameObject vStick = AddDynamicUI("Prefabs/UI/InGame/in_game_stick", m_vGameUIs.transform, null);
			if (vStick == null)
			{ return; }

			// The joystick is taken from the prefab's children, and the same camera is given to
			// the netstick for stick-relative input.
			m_vNetstick.ResetJoystickCtrl(vStick.GetComponentInChildren<TM_JoystickCtrl>());
			m_vNetstick.ResetCamera(m_vCamera3D);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void RevCoreLevel(TM_CharacterDB vDB) { }
		//-----------------------------------------------------------------------------------------------------------------

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void RegCHAR(TM_CharacterCtrl vCHAR)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Null characters are ignored. The Join notice is sent both when a new ID is added and
			// when an existing entry is replaced.
			if (vCHAR == null)
			{ return; }

			if (m_dicCHARs.ContainsKey(vCHAR.a_lUnitID))
			{ m_dicCHARs[vCHAR.a_lUnitID] = vCHAR; }
			else
			{ m_dicCHARs.Add(vCHAR.a_lUnitID, vCHAR); }

			NotifyList(TM_NotifyType.Join, vCHAR.a_lUnitID);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void UnRegCHAR(long lUnitID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The Quit notice is sent before removal, and only for IDs that are registered.
			if (m_dicCHARs.ContainsKey(lUnitID))
			{
				NotifyList(TM_NotifyType.Quit, lUnitID);
				m_dicCHARs.Remove(lUnitID);
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual TM_OBJBase FindNetObjHOST(TM_NetOBJType eNetHostTYPE, long lNetHostID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Unit hosts are looked up with the ID narrowed to int, character hosts come from the
			// dictionary, MainUI resolves to this UI, and any other type gives null.
			switch (eNetHostTYPE)
			{
				case TM_NetOBJType.Unit: return FindUnit<TM_UnitBase>((int)lNetHostID);
				case TM_NetOBJType.Char: return FindCHAR(lNetHostID);
				case TM_NetOBJType.MainUI: return this;
			}

			return null;
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual TM_OBJBase FindNetObjHOST(long lNetObjID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Splits a packed net object ID into type and ID with TM_Util and resolves it like the
			// overload above.
			return FindNetObjHOST(TM_Util.ToNetHostTYPE(lNetObjID), TM_Util.ToNetHostID(lNetObjID));
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual TM_CharacterCtrl FindCHAR(long lUnitID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Returns null for unknown IDs instead of throwing.
			return (m_dicCHARs.ContainsKey(lUnitID) ? m_dicCHARs[lUnitID] : null);
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void RemoveAllCHAR()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// IDs are collected first because RemoveCHAR removes entries from the dictionary, and
			// changing it while enumerating its keys would throw. The main character's ID is left
			// out.
			List<long> vIDs = new List<long>();
			foreach (long lUnitID in m_dicCHARs.Keys)
			{
				if (m_vMainChar == null || m_vMainChar.a_lUnitID != lUnitID)
				{ vIDs.Add(lUnitID); }
			}

			foreach (long lUnitID in vIDs)
			{ RemoveCHAR(lUnitID); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void RemoveCHAR(long lUnitID)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The character's OnLEAVE runs before it is unregistered; unknown IDs are ignored.
			TM_CharacterCtrl vCHAR = FindCHAR(lUnitID);
			if (vCHAR == null)
			{ return; }

			vCHAR.OnLEAVE();
			UnRegCHAR(lUnitID);
		}

		//-----------------------------------------------------------------------------------------------------------------
		public virtual T FindUNIT<T>(TM_UnitType eUnitType, long lUnitID) where T : TM_UnitBase
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Characters come from the dictionary, and the result is converted with as, so asking
			// for an unrelated T gives null. Every other unit type is looked up with its ID
			// narrowed to int.
			switch (eUnitType)
			{
				case TM_UnitType.Char: return FindCHAR(lUnitID) as T;
			}

			return FindUnit<T>((int)lUnitID);
		}

		//-----------------------------------------------------------------------------------------------------------------
		public virtual void MoveMAIN(TM_AnimatableUnit vGOAL)
		//-----------------------------------------------------------------------------------------------------------------
		{ m_vNetstick.RunTO(m_vMainChar, vGOAL); }

		//-----------------------------------------------------------------------------------------------------------------
		public virtual void MoveBotMAIN(TM_CharacterCtrl vBot, TM_AnimatableUnit vGOAL)
		//-----------------------------------------------------------------------------------------------------------------
		{ m_vNetstick.RunTO(vBot, vGOAL); }

		//-----------------------------------------------------------------------------------------------------------------
		private void Arena_1vs1_waiting_result(long lTargetNo, int iArenaSerialNo)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The arena serial is stored on the main character's DB before either branch runs.
			m_vMainChar.a_vCharacterDB.a_iArenaSerialNo = iArenaSerialNo;

			if (lTargetNo == 0)
			{
				// Check arena queue again after the wait time.
				m_fArenaMatchWatingTime = TM_FormulaData.GetArenaMatchWaitTime();
				// The retry flag is set along with a countdown from TM_FormulaData; when it
				// reaches zero, ArenaWaitingQueue asks for a bot opponent.
				m_bArenaWaitRetry = true;
			}
			else if (lTargetNo != 0)
			{ SendPvP(lTargetNo, iArenaSerialNo); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		private void SendPvP(long lTargetNo, int iArenaSerialNo)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The game-room session is preferred. If it is missing or not ready, the chat-channel
			// session is used instead.
			TM_Session vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.GAME_ROOM);
			if (vSession == null || vSession.a_bReady == false)
			{ vSession = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(GROUP_TYPE.CHAT_CHANNEL); }

			// If no ready session is found, a reconnect starts for the session that was found, if
			// any, and the match request goes back to the waiting API.
			if (vSession == null || vSession.a_bReady == false)
			{
				if (vSession != null)
				{ TM_ResMGR.a_inst.a_vNetworkCtrl.ReConnect(vSession.a_eType); }

				// BOT 돌리기
				RequestArenaMatch();
				return;
			}

			// The PvP request carries the current stage, the opponent and the arena serial.
			vSession.SendCS_PVP_REQ(TM_ResMGR.a_inst.a_iCurrentStageID, lTargetNo, iArenaSerialNo);
		}

		//-----------------------------------------------------------------------------------------------------------------
		public void ArenaMatchResult(CS_PVP_ACK vMSG)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Setting -1 stops any pending countdown from also sending a bot request.
			m_fArenaMatchWatingTime = -1f;
			
			// Result 0 means a match was made: its serial is stored and stage payment starts. Any
			// other result requests a match again.
			if (vMSG.btResult == 0)
			{
				a_vMainChar.a_vCharacterDB.a_iArenaSerialNo = vMSG.iArenaSerialNo;
				StartCoroutine(ArenaStagePayment());
			}
			// 상대가 없을 경우
			else if (vMSG.btResult != 0)
			{
				RequestArenaMatch();
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		private void ArenaWaitingQueue()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// A countdown that is still running is left alone. Exactly zero sends the bot request
			// once, and any value that is not positive is reset to -1, so the request cannot
			// repeat.
			if (m_fArenaMatchWatingTime > 0)
			{ return; }

			if (m_fArenaMatchWatingTime == 0)
			{ StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_BOT(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, a_vMainChar.a_vCharacterDB.a_lSerialNO)); }

			m_fArenaMatchWatingTime = -1f;
		}

		//-----------------------------------------------------------------------------------------------------------------
		private void CheckState()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Runs only in a play UI whose stage has battlefield data and whose main character is
			// set.
			TM_PlayUI vPlayUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
			if (vPlayUI == null || vPlayUI.a_vMainChar == null || vPlayUI.a_vStageDB == null || vPlayUI.a_vStageDB.a_vStageData == null || vPlayUI.a_vStageDB.a_vStageData.a_vStageBattleFieldData == null)
			{ return; }

			// Idle limit for the stage; it refills each team-mate's timer while that character has
			// an active skill.
			float fNoActionTime = vPlayUI.a_vStageDB.a_vStageData.a_vStageBattleFieldData.a_fNoActionTime;
			TM_StageType stageType = vPlayUI.a_eStageType;

			switch (stageType)
			{
				case TM_StageType.battlefield:
				{
					// Only characters on the main character's team are updated. Without an active
					// skill, a_fNOTATTACKTIME drops by the frame time; for example, with a limit
					// of 10 and 3 seconds idle it is about 7.
					foreach (TM_CharacterCtrl unit in m_dicCHARs.Values)
					{
						if (unit.a_vTeam == vPlayUI.a_vMainChar.a_vTeam)
						{
							if (unit.a_vActiveSkill == null)
							{ unit.a_fNOTATTACKTIME -= Time.deltaTime; }
							else
							{ unit.a_fNOTATTACKTIME = fNoActionTime; }
						}
					}
				}
				break;

				default:
				break;
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		private void Arena_1vs1_bot_result(long lTargetNo, int iArenaSerialNo, string strNickName, long lExp, TM_ClassType eClassType, string strGuildName, int iGuildSymbolID, TM_GearItem[] vITEMs, TM_CharSkillBase[] vSKILLs)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The arena serial is stored on the main character's DB first.
			m_vMainChar.a_vCharacterDB.a_iArenaSerialNo = iArenaSerialNo;

			// 상대가 없는 상황
			if (lTargetNo == 0)
			{
				// BOT
				if (string.IsNullOrEmpty(strNickName) == true)
				{
					// No opponent and no bot nickname means no match: the waiting UI is closed,
					// and the mismatch message box is shown only if the play UI has a result UI.
					CancelArenaMatch();

					TM_PlayUI playUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
					TM_ResultCtrl resultCtrl = (null == playUI) ? null : playUI.a_vResultUI;
					if (null == resultCtrl)
					{ return; }
					TM_UIBase.m_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_arena_mismatch"), new string[] { "text_key_ui_ok" });
					return;
				}

				// Earlier bots are cleared before the new bot opponent is added.
				TM_ResMGR.a_inst.ClearBOTs();

				TM_StageData vStageData = TM_GlobalChartMGR.a_inst.GetData<TM_StageData>(TM_ChartType.Stage, TM_ResMGR.a_inst.a_iCurrentStageID);
				Vector3 vPOS = Vector3.zero;
				Vector3 vROT = Vector3.zero;
				TM_RelationType vRelationType = TM_RelationType.enemy;
				// Default bot placement: origin, enemy relation and a range of 12. These are kept
				// unless the stage defines exactly two bot entries.
				float fRange = 12.0f;
				if (vStageData != null && vStageData.a_vStageBotData != null)
				{
					TM_StageBotData[] botList = TM_Util.ListToArray(vStageData.a_vStageBotData);
					// With exactly two entries, entry 1 is used for the opponent bot's position,
					// rotation, relation and range.
					if (botList.Length == 2)
					{
						vPOS = botList[1].a_vPosition;
						vROT = botList[1].a_vRotation;
						vRelationType = botList[1].a_eRelation;
						fRange = botList[1].a_fRange;
					}
				}

				// The bot is built from the gear, skills, experience, class and nickname returned
				// by the bot API.
				TM_ResMGR.a_inst.AddBOT(vITEMs, vSKILLs, lExp, eClassType, strNickName, vPOS, vROT, vRelationType, fRange);

				// Payment starts once the bot is in place; it does nothing if no stage controller
				// has been stored.
				StartCoroutine(ArenaStagePayment());
			}
			// 상대가 있는 매칭
			else if (0 < lTargetNo)
			{ SendPvP(lTargetNo, iArenaSerialNo); }
		}

		//-----------------------------------------------------------------------------------------------------------------
		private void RequestArenaMatch()
		//-----------------------------------------------------------------------------------------------------------------
		{ StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_WAITING(a_vMainChar.a_vCharacterDB.a_lSerialNO)); }

		//-----------------------------------------------------------------------------------------------------------------
		public void ArenaStart()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The stage controller is given the current stage ID just before its scene is loaded.
			if (null == m_vArenaStageCtrl) { return; }

			m_vArenaStageCtrl.a_iStageID = TM_ResMGR.a_inst.a_iCurrentStageID;
			m_vArenaStageCtrl.LoadScene();
		}

		//-----------------------------------------------------------------------------------------------------------------
		IEnumerator CheckArenaFee(byte btFeeType)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The pay type is stored only after the fee-check API coroutine has finished.
			yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_CHECK_FEE(a_vMainChar.a_vCharacterDB.a_lSerialNO, btFeeType, 0));

			m_btArenaPayType = btFeeType;
		}
		//-----------------------------------------------------------------------------------------------------------------
		void RetryArena(TM_StageCtrl vStageCtrl, byte btTYPE)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// The stage controller is stored for ArenaStart and ArenaStagePayment.
			m_vArenaStageCtrl = vStageCtrl;

			StartCoroutine(CheckArenaFee(btTYPE));
		}


		//-----------------------------------------------------------------------------------------------------------------
		public IEnumerator ArenaStagePayment()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Without a stored stage controller, no payment request is made.
			if (null == m_vArenaStageCtrl) { yield break; }

			// Waits one end of frame before starting the payment API, which then runs as its own
			// coroutine and is not waited on here.
			yield return new WaitForEndOfFrame();

			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_START_PAYMENT
				(a_vMainChar.a_vCharacterDB.a_lSerialNO
				, m_btArenaPayType
				, a_vMainChar.a_vCharacterDB.a_iArenaSerialNo
				));
		}

		//-----------------------------------------------------------------------------------------------------------------
		void CancelArenaMatch()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Does nothing outside a play UI or when there is no result UI; otherwise it removes
			// the waiting UI.
			TM_PlayUI playUI = (TM_UIBase.a_vCurrentUI as TM_PlayUI);
			TM_ResultCtrl resultCtrl = (null == playUI) ? null : playUI.a_vResultUI;
			if (null == resultCtrl)
			{ return; }

			resultCtrl.DestroyWaitUI();
		}

		//-----------------------------------------------------------------------------------------------------------------
		protected virtual void ResetGuildInfo()
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Only runs when the main character exists and has a gauge.
			if (m_vMainChar == null || m_vMainChar.a_vDynamicGaugeCtrl == null)
			{ return; }

			// The account guild is used as is, without the a_iDeletedSecond check that
			// SendCC_ENTER applies. With no guild, the name is empty and the symbol is -1.
			if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild != null)
			{
				m_vMainChar.a_strGuildName = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_strGuildName;
				m_vMainChar.a_iGuildSymbolID = TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild.a_iSymbolID;
				m_vMainChar.a_vDynamicGaugeCtrl.ResetGuildInfo(m_vMainChar.a_strGuildName, m_vMainChar.a_iGuildSymbolID, true);
			}
			else
			{
				m_vMainChar.a_strGuildName = string.Empty;
				m_vMainChar.a_iGuildSymbolID = -1;
				m_vMainChar.a_vDynamicGaugeCtrl.ResetGuildInfo(m_vMainChar.a_strGuildName, m_vMainChar.a_iGuildSymbolID, true);
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		public TM_CharacterCtrl GetBotChar(int iSelect)
		//-----------------------------------------------------------------------------------------------------------------
		{
			// Returns null when no bot array is set or when iSelect is at or past its length.
			return (m_vCharacterBOTs != null && iSelect < m_vCharacterBOTs.Length) ? m_vCharacterBOTs[iSelect] : null;
		}

		//-----------------------------------------------------------------------------------------------------------------
		public float a_fArenaMatchWatingTime { set { m_fArenaMatchWatingTime = value; } }
		//-----------------------------------------------------------------------------------------------------------------
		public TM_JoystickCtrl a_vJoystickCtrl { get { return m_vNetstick.a_vJoystickCtrl; } }
		//-----------------------------------------------------------------------------------------------------------------
		public TM_CharacterCtrl a_vMainChar { get { return m_vMainChar; } }
		//-----------------------------------------------------------------------------------------------------------------
		public Dictionary<long, TM_CharacterCtrl> a_vDicCHARs { get { return m_dicCHARs; } }
		//-----------------------------------------------------------------------------------------------------------------
		public TM_FieldPlayerListItemCtrl a_vTargetCharCtrl { get { return m_vTargetCharCtrl; } set { m_vTargetCharCtrl = value; } }
		//-----------------------------------------------------------------------------------------------------------------

	}
