/*
 * Keeps a registry of units keyed by instance ID and drives them from the host's Unity callbacks,
 * split into fixed, pre, main, post and late phases. Scene-resident units get IDs at Start; units
 * spawned at runtime are instantiated from a DB record's model under the 3D root and then
 * registered. GetUnitList runs every registered unit through FilterUnit to answer queries such as
 * skill hit checks and alive-group checks. The dictionary is shared by the update loops, the
 * queries and the public a_dicUNIT accessor.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_UIBaseEx : TM_UIBase
{
	// [Member Variables]

    [SerializeField]
    protected TM_UnitBase[] m_vSceneUNITs = null;           // MEMO 씬 상주 유닛들.
    [SerializeField]
    protected TM_CameraCtrl m_vCamera3D = null;
    [SerializeField]
    protected GameObject m_v3DCameraHandle = null;        // TIP 2D UI에서 3D 오브젝트를 볼때 사용할 전용 카메라.
    [SerializeField]
    protected GameObject m_vGameUIs = null;
    [SerializeField]
    protected GameObject m_vRoot3D = null;                // NOTICE 3D 오브젝트들의 최상위 루트.
    [SerializeField]
    protected GameObject m_vFXs = null;                   // MEMO Quality 관련 파티클들은 여길 통해서 생성해야 한다.
    [SerializeField]
    protected bool m_bHasNavMesh = true;

    protected int m_iSpawnAnimID = 500;
    protected int m_iSpawnBlend = 1;

    /// <summary>
    /// Instance ID to unit; filled by RegUNIT and emptied by UnRegUNIT, and enumerated every frame
    /// by the update methods.
    /// </summary>
    protected Dictionary<int, TM_UnitBase> m_dicUNIT = new Dictionary<int, TM_UnitBase>();


    // [Interfaces] TM_UIBase

    protected override void Start()
    {
        base.Start();

        // Runs after the base Start so the scene units are set up once the base UI has
        // initialised.
        InitSceneUnit();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // A Dictionary throws if it is modified while being enumerated, so units must not register
        // or unregister from inside these per-unit callbacks.
        foreach (TM_UnitBase it in m_dicUNIT.Values)  {
            it.OnFixedUPDATE();
        }
    }

    protected override void Update()
    {
        base.Update();

        // Each phase finishes for every unit before the next phase starts, so during OnUPDATE
        // every unit has already run OnPreUPDATE this frame.
        foreach (TM_UnitBase it in m_dicUNIT.Values)  {
            it.OnPreUPDATE();
        }

        foreach (TM_UnitBase it in m_dicUNIT.Values)  {
            it.OnUPDATE();
        }

        foreach (TM_UnitBase it in m_dicUNIT.Values)  {
            it.OnPostUPDATE();
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        foreach (TM_UnitBase it in m_dicUNIT.Values)  {
            it.OnLateUPDATE();
        }
    }


    // [Implementations]

    protected virtual void InitSceneUnit()
    {
        if (null == m_vSceneUNITs)  {
            return;
        }

        // IDs follow the array index even past null slots; with base B, the entry at index 2 gets
        // B+2 whether or not index 1 is empty.
        int iUNIT_ID_BASE = TM_Util.GetUnitBaseID(TM_UnitType.Scene);

        for (int k = 0; k < m_vSceneUNITs.Length; k++)  {
            if (null != m_vSceneUNITs[k])  {
                m_vSceneUNITs[k].a_eUnitTYPE = TM_UnitType.Scene;
                m_vSceneUNITs[k].a_lUnitID = iUNIT_ID_BASE + k;
                m_vSceneUNITs[k].RegUNIT(iUNIT_ID_BASE + k);
            }
        }
    }

    protected virtual void ShowGameUIs(bool bShow)
    {
        if (null != m_vGameUIs)  {
            m_vGameUIs.SetActive(bShow);
        }
    }
    
    protected virtual TM_UnitBase CreateUnit(
        TM_UnitBaseDB vDB,
        TM_SpawnData vSpawn, 
        TM_UnitType eUnitTYPE,  
        Vector3 vBasePOS, 
        Vector3 vPOS, 
        Vector3 vROT,
        bool bDoSpawnANI, int iInstID = 0)
    {
        if(null == vDB)  {
            return null;
        }

        // Spawn 대상 몬스터 원본을 로딩한다.
        GameObject vUnitRoot = CreateOBJ(TM_ResMGR.a_inst.Load<GameObject>(vDB.a_strModel), m_vRoot3D.transform);
        if(null == vUnitRoot)  {            
            return null; 
        }

        // 생성된 원본에 붙어있는 TM_Unit 컴포넌트를 가져온다.
        TM_UnitBase vUnit = vUnitRoot.GetComponentInChildren<TM_UnitBase>();
        // A model without a unit component is destroyed right away so no orphan object stays in
        // the scene.
        if(null == vUnit)  {            
            Destroy(vUnitRoot);
            return null;
        }
        
        int iSpawnAnimID;
        int iSpawnBlend;

        // Without a spawn animation the literal pair 500/1 is used; with one, the spawn data's
        // pair wins and the class defaults apply only when no spawn data is given.
        if(false == bDoSpawnANI)  {
            iSpawnAnimID = 500;
            iSpawnBlend = 1;
        }
        else  {
            // NOTICE SpawnData에서 할당되어 온 어펙션을 사용한다.
            if(null != vSpawn)  {
                iSpawnAnimID = vSpawn.a_iSpawnAnimID;
                iSpawnBlend  = vSpawn.a_iSpawnBlend;
            }
            // MEMO 없으면 기본 Spawn 어펙션을 사용한다.
            else  {
                iSpawnAnimID = m_iSpawnAnimID;
                iSpawnBlend  = m_iSpawnBlend;
            }
        }

        // The type is set before registration because this class's RegUNIT reads a_eUnitTYPE to
        // generate an ID when the given ID is below 1.
        vUnit.a_eUnitTYPE = eUnitTYPE;
        vUnit.a_vROOT = vUnitRoot;
        vUnit.ResetDB(vDB, vSpawn, vBasePOS, vPOS, vROT, iSpawnAnimID, iSpawnBlend);
        vUnit.RegUNIT(iInstID);

        return vUnit;
    }
    
    protected virtual GameObject CreateOBJ(GameObject vOBJ, Transform vParent)
    {
        if(null == vOBJ)  {
            return null;
        }

        GameObject vNewOBJ = Instantiate(vOBJ) as GameObject;
        if(null != vNewOBJ)  {
            // SetParent with false keeps the prefab's local position, rotation and scale relative
            // to the new parent instead of its world pose.
            vNewOBJ.transform.SetParent(vParent, false);
        }

        return vNewOBJ;
    }

    protected virtual int GenUnitID(TM_UnitType eUnitType)
    {
        int iUnitID = TM_Util.GetUnitBaseID(eUnitType);
        // Linear probe upward from the type's base ID; with base B and B and B+1 taken, it returns
        // B+2.
        for( ; m_dicUNIT.ContainsKey(iUnitID) ; iUnitID++)  {
        }
        return iUnitID;
    }

    protected virtual bool FilterUnit<T>(
        TM_UnitBase vHost, TM_UnitBase vUnit, TM_RelationType eType
      , Dictionary<int, TM_UnitBase> dicEXCEPT, Dictionary<int, int> dicGrabBlends
      , int iLastHitSKILL
      , int iLastHitUNIT
      , int iGroupID
      , bool bCheckAttackable, bool bCheckAlive, bool bCheckSpawnGroup, bool bExceptRelationNone, bool bCheckAdvRate, bool bCanControl, float fDistance) where T : TM_UnitBase
    {
        // Checks run in order and the first failing one rejects the unit; the runtime type must be
        // T or derive from it.
        if( (null == vUnit) || (!typeof(T).IsAssignableFrom(vUnit.GetType())) ) {
            return false;
        }
        
        if(true == bCheckSpawnGroup)  {
            if(null == vUnit.a_vSpawnGroup)  {
                return false;
            }
        }
        
        if(true == bExceptRelationNone)  {
            if(TM_RelationType.none == vUnit.a_eRelationType) {
                return false;
            }
        }

        // For the last-hit skill, last-hit unit and group ID, zero means the check is not applied.
        if(0 != iLastHitSKILL)  {
            if(iLastHitSKILL != vUnit.a_iLastHitSKILL)  {
                return false;
            }
        }

        if(0 != iLastHitUNIT)  {
            if(iLastHitUNIT != vUnit.a_iLastHitUNIT)  {
                return false;
            }
        }

        if(0 != iGroupID)  {
            if(iGroupID != vUnit.a_iGroupID)  {
                return false;
            }
        }
        
        if(true == bCanControl)  {
            if(false == vUnit.CanBeSkillTarget())  {
                return false;
            }
        }
        
        if(true == bCheckAttackable)  {
            if(false == vUnit.CanAttack())  {
                return false;
            }
        }
        
        if(true == bCheckAlive)  {
            if(true == vUnit.IsDead())  {
                return false;
            }
        }
        
        // TM_RelationType.all skips the relation test; any other value must equal the unit's
        // relation as seen from vHost.
        if(TM_RelationType.all != eType)  {
            if(eType != vUnit.GetRelationType(vHost))  {
                return false;
            }
        }

        if(null != dicGrabBlends)  {
            if(null == vUnit.GetAvailGrab(dicGrabBlends, 1))  {
                return false;
            }
        }
        
        if(null != dicEXCEPT)  {
            if(true == dicEXCEPT.ContainsKey(vUnit.a_iID))  {
                return false;
            }
        }
        
        // A rate below 1 always rejects; otherwise the unit passes only when TM_Util.Random(100)
        // returns less than a_iAdvRate. This roll comes after the cheaper tests, so it is drawn
        // only for units that passed them.
        if(true == bCheckAdvRate)  {
            if(vUnit.a_iAdvRate < 1)  {
                return false;
            }
            if(TM_Util.Random(100) >= vUnit.a_iAdvRate)  {
                return false;
            }
        }
        
        // NOTICE 현재 유닛과 타겟의 거리.
        if(null != vHost && 0 < fDistance)  {         
            // Squared lengths avoid a square root: with fDistance 3 the limit is 9, and a unit
            // exactly 3 away still passes. A distance of zero or less, or no host, disables the
            // test.
            float fPow = (vHost.transform.position - vUnit.transform.position).sqrMagnitude;
            if(fDistance * fDistance < fPow)  {
                return false;
            }            
        }

        return true;
    }

    // NOTICE Skill Hit Check에서 쓰인다.
    public virtual List<T> GetUnitList<T>(
        TM_UnitBase vHost = null, 
        TM_RelationType eType = TM_RelationType.all, 
        Dictionary<int, TM_UnitBase> dicEXCEPT = null, 
        Dictionary<int, int> dicGrabBlends = null,
        int iGroupID = 0,
        int iCountMAX = 0,
        bool bCheckAttackable = false, 
        bool bCheckAlive = true,
        bool bCheckSpawnGroup = false,
        bool bExceptRelationNone = true,
        bool bCheckAdvRate = false,
        bool bCanControl = false,
        bool bNeedLastHIT = false,
        float fDistance = -1.0f   
        ) where T : TM_UnitBase
    {
        int iLastHitSKILL = 0;
        int iLastHitUNIT = 0;
        // A last-hit query needs a host with an active skill and non-zero unit and skill IDs;
        // otherwise it returns null before scanning.
        if(true == bNeedLastHIT) {
            if(null == vHost || null == vHost.a_vActiveSkill)  {
                return null;
            }
            
            iLastHitUNIT = vHost.a_iID;
            if(0 == iLastHitUNIT)  {
                return null;
            }
            
            iLastHitSKILL = vHost.a_vActiveSkill.GetHostSkillID();
            if(0 == iLastHitSKILL)  {
                return null;
            }
        }
        
        List<T> lstDest = new List<T>();
        
        // TIP RelationType을 지정했는데, 인자로 호스트 정보가 들어오지 않았을 때.
        if(null == vHost)  {
            // Without a host there is nothing to measure relation against, so every relation is
            // accepted.
            eType = TM_RelationType.all;
        }
        
        foreach (KeyValuePair<int, TM_UnitBase> item in m_dicUNIT)  {
            if(true == FilterUnit<T>(vHost, item.Value, eType, dicEXCEPT, dicGrabBlends, 
                                     iLastHitSKILL, iLastHitUNIT, iGroupID,
                                     bCheckAttackable, bCheckAlive, bCheckSpawnGroup, bExceptRelationNone, bCheckAdvRate, bCanControl, fDistance))  {
                
                lstDest.Add(item.Value as T);
                // With iCountMAX above zero the scan stops as soon as that many units match;
                // result order follows dictionary enumeration.
                if(0 < iCountMAX && iCountMAX <= lstDest.Count)  {
                    return lstDest;
                }
            }
        }
        
        // An empty result comes back as null rather than an empty list, so callers must check for
        // null.
        if(lstDest.Count < 1)  {
            lstDest = null;
        }

        return lstDest;
    }

    public virtual T FindUnit<T>(int iInstID) where T : TM_UnitBase
    {
        if(true == m_dicUNIT.ContainsKey(iInstID))  {
            // Returns null both when the ID is absent and when the stored unit is not a T.
            return m_dicUNIT[iInstID] as T;
        }
        return null;
    }
    
    public virtual GameObject CreateFX(string strPath)
    {
        return CreateFX(TM_ResMGR.a_inst.Load<GameObject>(strPath));
    }


    public virtual GameObject CreateFX(GameObject vOBJ)
    {
        return CreateOBJ(vOBJ, m_vFXs.transform);
    }

    public virtual bool ExistsAliveUnit(int iGroupID)
    {
        // Limits the search to one match; group 0 means any group but then skips units whose
        // relation is none. Units must be alive and belong to a spawn group.
        return null != GetUnitList<TM_UnitBase>(null, TM_RelationType.all, null, null, iGroupID, 1
                                       , false, true, true, 0 == iGroupID ? true : false
                                        ,false, false, false, -1.0f)
                                  ? true : false;
    }

    public virtual List<T> GetAliveUnit<T>(int iGroupID) where T : TM_UnitBase
    {
        // Same filters as ExistsAliveUnit but without a count limit; returns null when no unit
        // matches.
        return GetUnitList<T>(null, TM_RelationType.all, null, null, iGroupID, 0, false, true, true, 0 == iGroupID ? true : false
                              ,false, false, false, -1.0f);
    }

    public virtual int RegUNIT(TM_UnitBase vUnit, int iInstID)
    {
        if(null == vUnit)  {
            return 0;
        }

        // IDs below 1 ask for a generated ID; a given ID first evicts any unit already stored
        // under it, so Add never throws on a duplicate key. The ID actually used is returned, or 0
        // for a null unit.
        if(iInstID < 1)  {
            // TIP 고유 아이디를 생성한다.
            iInstID = GenUnitID(vUnit.a_eUnitTYPE);
        }
        else  {
            // TIP 같은 ID가 등록되어 있으면 제거 한다.
            UnRegUNIT(iInstID);
        }
        
        m_dicUNIT.Add(iInstID, vUnit);
        
        return iInstID;
    }
    
    public virtual void UnRegUNIT(int iInstID)
    {
        TM_PlayUI playui = TM_UIBase.a_vCurrentUI as TM_PlayUI;
        if( (null != playui) && (null != playui.a_vGamePanel) ) {
        }
        
        // Removing an ID that is not registered does nothing.
        if(true == m_dicUNIT.ContainsKey(iInstID))  {
            m_dicUNIT.Remove(iInstID);
        }
    }

    public virtual void MoveUNIT(TM_AnimatableUnit vUNIT, TM_AnimatableUnit vGOAL)
    {
        if(null == vUNIT || null == vGOAL) {
            return;
        }

        // Movement is left to the unit's own RunTO; null arguments are ignored.
        vUNIT.RunTO(vGOAL);
    }

    public GameObject a_vGameUIs
    {
        get { return m_vGameUIs; }
    }

    // HINT Handle
    public GameObject a_v3DCameraHandle
    {
        get { return m_v3DCameraHandle; }
    }

    // HINT 3D Root
    public GameObject a_vRoot3D
    {
        get { return m_vRoot3D; }
    }

    // HINT 3D Camera
    public TM_CameraCtrl a_vCamera3D
    {
        get { return m_vCamera3D; }
    }

    public bool a_bHasNavMesh
    {
        get { return m_bHasNavMesh; }
    }

    public Dictionary<int, TM_UnitBase> a_dicUNIT
    {
        // Returns the live registry rather than a copy, so changes made through it affect the
        // update loops and queries.
        get { return m_dicUNIT; }
    }

    public TM_UnitBase[] a_vSceneUNITs
    {
        get { return m_vSceneUNITs; }
    }
}
