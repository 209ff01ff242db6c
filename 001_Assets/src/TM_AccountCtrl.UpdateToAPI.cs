/*
 * Adds to TM_AccountCtrl a coroutine that runs server requests as a step machine over the shared
 * field m_eSTEP. A caller starts it with a STEP, a finish delegate and a parameter array. Each
 * pass of the loop maps the current step to a TM_API request, builds its argument array and a
 * result delegate whose method name is tied to the step, and waits on TM_APICtrl.ExecAPI. The loop
 * ends only when m_eSTEP becomes STEP.Completed, which this method sets only in the STEP.Next
 * case, or when STEP.Wait ends the coroutine early. For stage item results it first serializes the
 * current character's collected items into a URL-escaped JSON array.
 */
using UnityEngine;
using System.Collections;
using System;

using SimpleJSON;

using M4NetLib; 

public partial class TM_AccountCtrl : TM_SimpleComp
{
    /// <summary>
    /// Runs until m_eSTEP is STEP.Completed. The layout of vPARAMs depends on the step, so each
    /// caller must pass the entries its step reads. A case that reads vPARAMs[k] with fewer entries
    /// supplied throws IndexOutOfRangeException. STEP.API_STAGE_RESULT_ITEM,
    /// STEP.API_STAGE_RESULT_ITEM_COMMIT and STEP.API_COMMIT_UPDATE_MISSION build their arguments
    /// from account state and do not read vPARAMs.
    /// </summary>
    protected virtual IEnumerator UpdateToAPI(STEP eSTEP, EventDelegate onFinish, params object[] vPARAMs)
    {
        // The step lives in a field rather than a local, so anything holding this instance can
        // change it between requests. The loop re-reads it after every awaited call.
        m_eSTEP = eSTEP;
        
        // Every listed case except STEP.Wait ends with continue. So the one-frame wait at the
        // bottom of the loop runs only for steps that reach the default case.
        while(m_eSTEP != STEP.Completed)
        {
            switch(m_eSTEP)
            {
                // These fifteen steps share one call shape. The caller's vPARAMs are forwarded
                // unchanged, and both the API and the handler name are derived from the step.
                case STEP.API_ITEM_GROW   :
                case STEP.API_ITEM_MIX    : 
                case STEP.API_ITEM_ADVANCE  : 
                case STEP.API_ITEM_TRANS    :
                case STEP.API_ITEM_REINFORCE:
                case STEP.API_ITEM_EQUIP  :
                case STEP.API_MISSION_GETREWARD :
                case STEP.API_SKILL_EQUIP   :
                case STEP.API_SKILL_LEARN   :   
                case STEP.API_SKILL_STATUP  :                                        
                case STEP.API_CHARACTER_SELECT :  
                case STEP.API_STAGE_START :
                case STEP.API_STAGE_RESULT :
                case STEP.API_PVE_STAGE_START :
                case STEP.API_PVE_STAGE_RESULT :
                    // The API is the step's enum value plus 2; for example, a step with underlying
                    // value 10 sends TM_API value 12. The handler name is "On" plus the step name,
                    // so STEP.API_ITEM_GROW calls OnAPI_ITEM_GROW. Both use the starting eSTEP,
                    // not the current m_eSTEP, so the same request and handler come back on every
                    // pass through this group.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(((TM_API)(eSTEP+2)), CreateEventDelegate(this, "On" + eSTEP.ToString()), vPARAMs));
                    // continue returns to the while test without waiting a frame. If m_eSTEP is
                    // still this step when the call returns, the same request is sent again.
                    continue;
                case STEP.API_ITEM_SELL   :
                    // Only the first caller parameter is sent, after the database name held in
                    // m_strGameDB; further entries in vPARAMs are ignored.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_item_sell, CreateEventDelegate(this, "OnAPI_ITEM_SELL"), new object[]{m_strGameDB, vPARAMs[0] })); 
                    continue;
                case STEP.API_MISSIONS_UPDATE : 
                    // Same argument shape as the sale case: m_strGameDB followed by vPARAMs[0].
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_mission_update, CreateEventDelegate(this, "OnAPI_MISSIONS_UPDATE"), new object[]{m_strGameDB, vPARAMs[0] }));
                    continue;                        
                case STEP.API_COMMIT_UPDATE_MISSION : 
                    // The arguments come entirely from account state: the database name, Unity's
                    // SystemInfo.deviceUniqueIdentifier and the serial number. The serial number
                    // is cast so that the boxed argument is an Int64.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_commit_update_mission, CreateEventDelegate(this, "OnAPI_COMMIT_UPDATE_MISSION"), new object[]{m_strGameDB, SystemInfo.deviceUniqueIdentifier, (Int64)m_lSerialNO}));
                    continue;
                case STEP.API_SHOP_PURCHASE :   
                    // vPARAMs is forwarded as-is, so the caller supplies the complete server
                    // argument list.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_shop_purchase, CreateEventDelegate(this, "OnAPI_SHOP_PURCHASE"), vPARAMs));
                    continue; 
                case STEP.API_SAVE_SCULPTURE_BUFF:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_save_sculpture_buff, CreateEventDelegate(this, "OnAPI_SAVE_SCULPTURE_BUFF"), vPARAMs));
                    continue;
                case STEP.API_MYSTERY_LOAD_REWARD:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_mystery_reward, CreateEventDelegate(this, "OnAPI_MYSTERY_LOAD_REWARD"), vPARAMs));
                    continue; 
                case STEP.API_DELETE_ACCOUNT:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_delete_account, CreateEventDelegate(this, "OnAPI_DELETE_ACCOUNT"), vPARAMs));
                    continue;    
                case STEP.API_STAGE_RESULT_ITEM :
                        // Sends the items the character in slot m_btSlotIndex collected in the
                        // stage. a_vStageITEMs is read as a list of lists, and each inner item
                        // becomes one JSON object. When the outer list is null or empty, the step
                        // jumps to Next without a request.
                        if(m_vCHARs[m_btSlotIndex].a_vStageITEMs != null && m_vCHARs[m_btSlotIndex].a_vStageITEMs.Count > 0)
                        {
                            // Parsing "[]" yields an empty SimpleJSON array node, which Add below
                            // appends to.
                            JSONNode vArray = JSON.Parse("[]");
                           
                            for(byte m=0;m<m_vCHARs[m_btSlotIndex].a_vStageITEMs.Count;m++)
                            {
                                 for(int n=0;n<m_vCHARs[m_btSlotIndex].a_vStageITEMs[m].Count;n++)
                                 {
                                     // Keys v2 to v5 repeat the same device identifier, serial
                                     // number, slot index and current stage ID in every entry.
                                     JSONNode vItem = JSON.Parse("{}");
                                     
                                     TM_JSONCtrl.SetString(vItem, "v2", SystemInfo.deviceUniqueIdentifier);
                                     TM_JSONCtrl.SetString(vItem, "v3", m_lSerialNO.ToString() );
                                     TM_JSONCtrl.SetString(vItem, "v4", m_btSlotIndex.ToString());
                                     TM_JSONCtrl.SetString(vItem, "v5", TM_ResMGR.a_inst.a_iCurrentStageID.ToString());
                                     
                                     // Keys v6 to v8 identify the item by its GUID, its item data
                                     // ID and its grade as an integer. ToAPIOption is then passed
                                     // the same object and 9, the number after the last fixed key.
                                     TM_JSONCtrl.SetString(vItem, "v6", m_vCHARs[m_btSlotIndex].a_vStageITEMs[m][n].a_lGUID.ToString());
                                     TM_JSONCtrl.SetString(vItem, "v7", m_vCHARs[m_btSlotIndex].a_vStageITEMs[m][n].a_vItemData.a_iID.ToString()); 
                                     TM_JSONCtrl.SetString(vItem, "v8", ((int)m_vCHARs[m_btSlotIndex].a_vStageITEMs[m][n].a_eGrade).ToString()); 
                                     m_vCHARs[m_btSlotIndex].a_vStageITEMs[m][n].ToAPIOption(vItem, 9);
                                     
                                     vArray.Add(vItem);
                                 }
                            }                             
                            
                            // vArray can still be empty when every inner list is empty; then no
                            // request is made and the step moves to Next. For example, outer lists
                            // holding 0 and 3 items give a three-element array, while two empty
                            // lists give none.
                            if(vArray != null && vArray.Count > 0)
                            {
                                // The JSON text goes out as one URL-escaped parameter, so braces,
                                // quotes and commas are percent-encoded before sending.
                                string strPARAM = WWW.EscapeURL(vArray.ToString());

                                yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_stage_result_item, CreateEventDelegate(this, "OnAPI_STAGE_RESULT_ITEM"), new object[]{m_strGameDB, strPARAM}));
                            }
                            else m_eSTEP = STEP.Next;
                        } 
                        else m_eSTEP = STEP.Next;
                    // After the request, or after the step is set to Next, the loop re-reads
                    // m_eSTEP. When the step is Next, the save and completion happen in the same
                    // frame.
                    continue;
                case STEP.API_STAGE_RESULT_ITEM_COMMIT :
                    // Same argument shape as STEP.API_COMMIT_UPDATE_MISSION: database name, device
                    // identifier and the serial number as Int64.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_stage_result_item_commit, CreateEventDelegate(this, "OnAPI_STAGE_RESULT_ITEM_COMMIT"), new object[]{m_strGameDB, SystemInfo.deviceUniqueIdentifier, (Int64)m_lSerialNO}));
                    continue;                                
                case STEP.API_INVEN_LEVELUP :
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_inven_levelup, CreateEventDelegate(this, "OnAPI_INVEN_LEVELUP"), vPARAMs));
                    continue;
                case STEP.API_1VS1ARENA_WIN_MAINTAIN :
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_win_maintain, CreateEventDelegate(this, "OnAPI_1VS1ARENA_WIN_MAINTAIN"), vPARAMs));
                    continue;
                case STEP.API_1VS1ARENA_START_PAYMENT   :
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_1vs1arena_start_payment, CreateEventDelegate(this, "OnAPI_1VS1ARENA_START_PAYMENT"), vPARAMs));
                    continue;
                case STEP.API_BOT_RIVIVAL   :
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_bot_rivival, CreateEventDelegate(this, "OnAPI_BOT_RIVIVAL"), vPARAMs));
                    continue; 
                case STEP.API_USE_ODIN:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_use_odin, CreateEventDelegate(this, "OnAPI_USE_ODIN"), vPARAMs));
                    continue;      
                case STEP.API_CHARACTER_REVIVAL:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_character_revival, CreateEventDelegate(this, "OnAPI_CHARACTER_REVIVAL"), vPARAMs));
                    continue;        
                
                case STEP.API_MAIL_GETREWARD:
                    // Sends m_strGameDB plus vPARAMs[0] only, like the sale and mission update
                    // cases.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_mail_getreward, CreateEventDelegate(this, "OnAPI_MAIL_GETREWARD"), new object[]{m_strGameDB, vPARAMs[0]}));
                    continue;  
                case STEP.API_SHOP_PURCHASE_PLATFORM:
                    // Uses its own API value but the same result handler as
                    // STEP.API_SHOP_PURCHASE, so both purchase paths share one result path.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_shop_purchase_onestore, CreateEventDelegate(this, "OnAPI_SHOP_PURCHASE"), vPARAMs));
                    continue; 
                
                case STEP.API_ITEM_LOCK:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_item_lock, CreateEventDelegate(this, "OnAPI_ITEM_LOCK"), vPARAMs));
                    continue;
                    
                // The braces give each guild case its own scope. C# switch sections share one
                // declaration space, so repeating the local vResultDelegate without them would not
                // compile.
                case STEP.API_GUILD_LOAD :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD");                    
                    // Parameter slots from index 3 of the result delegate carry caller values to
                    // the handler. Here vPARAMs[2] goes only to the handler, while vPARAMs[0] and
                    // vPARAMs[1] form the request.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]}));
                }
                continue;
                case STEP.API_GUILD_RECOMMEND :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_RECOMMEND");                    
                    // Same split as the guild load case: two entries are sent and the third
                    // reaches the handler in slot 3.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_recommend, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]}));
                }
                continue;
                case STEP.API_GUILD_SEARCH :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_SEARCH");                    
                    // vPARAMs[1] is both sent to the server and handed to the handler in slot 3.
                    // vPARAMs[2] goes only to slot 4.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[1]);
                    vResultDelegate.parameters[4] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_search, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]}));                    
                }
                continue;
                case STEP.API_GUILD_LOAD_INVITE :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_INVITE");
                    // Two entries are sent and vPARAMs[2] reaches the handler in slot 3.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_invite, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]})); 
                }
                continue;
                case STEP.API_GUILD_SAVE_INVITE :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_SAVE_INVITE");
                    // vPARAMs[0] to vPARAMs[3] form the request and vPARAMs[4] reaches the
                    // handler, so callers pass five entries.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[4]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_save_invite, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2], vPARAMs[3]})); 
                }
                continue;
                case STEP.API_GUILD_CREATE :
                    // All of vPARAMs is forwarded and the handler gets no extra slots.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_create, CreateEventDelegate(this, "OnAPI_GUILD_CREATE"), vPARAMs));
                    continue;
                case STEP.API_GUILD_LOAD_MEMBER :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_MEMBER");
                    // vPARAMs[1] is both sent and placed in slot 3, and vPARAMs[3] goes to slot 4.
                    // vPARAMs[2] is sent only, so callers pass four entries.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[1]);
                    vResultDelegate.parameters[4] = new EventDelegate.Parameter(vPARAMs[3]);

                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_member, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;
                case STEP.API_GUILD_SAVE_MEMBER :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_SAVE_MEMBER");
                    // The first six entries form the request and the seventh, vPARAMs[6], reaches
                    // the handler, so callers pass seven.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[6]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_save_member, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2], vPARAMs[3], vPARAMs[4], vPARAMs[5]})); 
                }                
                    continue;
                case STEP.API_GUILD_LOAD_RANK :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_RANK");
                    // The first three entries are sent and vPARAMs[3] reaches the handler in slot
                    // 3.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_rank, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }        
                    continue;       
                case STEP.API_GUILD_LOAD_ASK :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_ASK");
                    // Two entries are sent and vPARAMs[2] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_ask, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]})); 
                } 
                continue;
                case STEP.API_GUILD_LOAD_USERINFO :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_USERINFO");
                    // Two entries are sent and vPARAMs[2] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);

                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_userinfo, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_INVITE_FRIEND :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_INVITE_FRIEND");
                    // Two entries are sent and vPARAMs[2] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[2]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_invite_friend, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_INVITE_FRIENDINFO :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_INVITE_FRIENDINFO");
                    // Three entries are sent and vPARAMs[3] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_invite_friendinfo, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;                
                case STEP.API_GUILD_LOAD_REQUESTUSERINFO :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_REQUESTUSERINFO");
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    // The request uses tm_guild_load_charinfo, whose name differs from the step's,
                    // while the handler name still follows the step.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_charinfo, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_TERRITORYINFO:
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_TERRITORYINFO");
                    // Three entries are sent and vPARAMs[3] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_territoryinfo, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_TERRITORYRANK :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_TERRITORYRANK");
                    // Four entries are sent and vPARAMs[4] reaches the handler, so callers pass
                    // five.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[4]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_territoryrank, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2], vPARAMs[3]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_TERRIMEMBERRANK :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_TERRIMEMBERRANK");
                    // Three entries are sent and vPARAMs[3] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_terrimemberrank, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;
                case STEP.API_GUILD_LOAD_PLUNDERRESULT :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_PLUNDERRESULT");
                    // Three entries are sent and vPARAMs[3] reaches the handler.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_plunderresult, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1], vPARAMs[2]})); 
                }
                continue;
                case STEP.API_GUILD_SAVE_INFORMATION:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_save_information, CreateEventDelegate(this, "OnAPI_GUILD_SAVE_INFORMATION"), vPARAMs));
                    continue;                                  
                case STEP.API_GUILD_TERRITORY_JOIN:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_territory_join, CreateEventDelegate(this, "OnAPI_GUILD_TERRITORY_JOIN"), vPARAMs));
                    continue;   
                case STEP.API_GUILD_TERRITORY_RESULT:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_territory_result, CreateEventDelegate(this, "OnAPI_GUILD_TERRITORY_RESULT"), vPARAMs));
                    continue;   
                case STEP.API_SAVE_STAGERESOURCE:
                    // The handler name ends in _RESULT although the step name does not, so
                    // renaming either side must keep this string in step.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_save_stageresource_result, CreateEventDelegate(this, "OnAPI_SAVE_STAGERESOURCE_RESULT"), vPARAMs));
                    continue;   
                case STEP.API_GUILD_PLUNDER_START:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_plunder_start, CreateEventDelegate(this, "OnAPI_GUILD_PLUNDER_START"), vPARAMs));
                    continue;   
                                  
                case STEP.API_GUILD_PLUNDER_RESULT:
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_plunder_result, CreateEventDelegate(this, "OnAPI_GUILD_PLUNDER_RESULT"), vPARAMs));
                    continue;   
                
                case STEP.API_GUILD_LOAD_SKILL :
                {
                    EventDelegate vResultDelegate = CreateEventDelegate(this, "OnAPI_GUILD_LOAD_SKILL");
                    // Three handler slots are filled here. vPARAMs[1] is both sent and placed in
                    // slot 3, and vPARAMs[2] and vPARAMs[3] go to slots 4 and 5, so callers pass
                    // four entries.
                    vResultDelegate.parameters[3] = new EventDelegate.Parameter(vPARAMs[1]);
                    vResultDelegate.parameters[4] = new EventDelegate.Parameter(vPARAMs[2]);
                    vResultDelegate.parameters[5] = new EventDelegate.Parameter(vPARAMs[3]);
                    
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_guild_load_skill, vResultDelegate, new object[]{vPARAMs[0], vPARAMs[1]}));                    
                }  
                continue;
                
                case STEP.API_SEND_GOLD :
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_send_gold, CreateEventDelegate(this, "OnAPI_SEND_GOLD"), vPARAMs));
                    continue;
                case STEP.API_CHEMI_PACKAGE :
                    // Results for this step go to OnAPI_SETITEM, a handler name unrelated to the
                    // step name.
                    yield return StartCoroutine(TM_APICtrl.ExecAPI(TM_API.tm_chemi_package, CreateEventDelegate(this, "OnAPI_SETITEM"), vPARAMs));
                    continue;
            // Ends a sequence normally: it saves, refreshes stats, clears the failure flag and
            // sets Completed, so the while test then exits the coroutine.
            case STEP.Next:
                    // m_lVerFILE is passed as the version for the saved file.
                    SaveToFILE(m_lVerFILE);
                    
                    UpdateSTATs();

                    // This method sets m_bAPIResultFail only here, so the flag is cleared only
                    // when a sequence ends through Next.
                    m_bAPIResultFail = false;
                    m_eSTEP = STEP.Completed;
                    continue;
            // Ends the coroutine at once, without the save, the stat update or setting Completed.
            // m_eSTEP stays at Wait.
            case STEP.Wait:
                yield break;
            // An unlisted step falls out of the switch to the frame wait below. The loop then
            // polls m_eSTEP once per frame until something changes it.
            default:
                break;
            }
            
            // Only the default path reaches this yield, so an unknown step costs one frame per
            // check rather than blocking the frame.
            yield return null;
        }
    }
}
