/*
 * Billboarded damage popup that plays number controls in sequence. ResetDamage and
 * ResetElementDamage enable a control with a value, or disable it when the value is zero. Exec
 * starts the first enabled control among the first five damage types. InvokeNext starts whatever
 * GetNext returns, checking damage types before elements, while OnFinishTween marks a control
 * finished and runs the finish delegates once nothing is left. Each LateUpdate refreshes the
 * colors of the enabled controls.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Damage Ctrl")]
public class TM_DamageCtrl : TM_BillboardCtrl
{ 
  [SerializeField] protected EventDelegate[] m_vFinishDelegates;    // 종료 시 호출

  [SerializeField] protected TM_NumberCtrl[] m_vElements;           // 속성 별 숫자 컨트롤
  [SerializeField] protected TM_NumberCtrl[] m_vDAMAGEs;            // 타입 별 숫자 컨트롤

  protected override void LateUpdate()
  {
    base.LateUpdate();

    UpdateNumbers();
  }

  protected virtual void UpdateNumbers()
  {
    UpdateNumbers(m_vElements);
    UpdateNumbers(m_vDAMAGEs);
  }

  protected virtual void UpdateNumbers(TM_NumberCtrl[] vCtrls)
  {
    if(vCtrls == null) {      
      return;      
    }
    
    for (int i = 0; i < vCtrls.Length; ++i) {      
      if (vCtrls[i] != null && vCtrls[i].a_bEnabled) {        
        vCtrls[i].UpdateColor();        
      }      
    }
  }

  protected virtual void InvokeNext()
  {
    InvokeCtrl(GetNext());
  }

  protected virtual void InvokeCtrl(TM_NumberCtrl vCtrl)
  {
    // Finished and disabled controls are skipped, so invoking the same control again does not
    // replay it.
    if (vCtrl == null || vCtrl.a_bFinished || !vCtrl.a_bEnabled) {
      return;      
    }

    vCtrl.gameObject.SetActive(true);
    
    if (vCtrl.a_vTweenGroup != null) {      
      vCtrl.a_vTweenGroup.Play(true);      
    } else {      
      // Without a tween group the control counts as finished at once, which can run OnFinishAll
      // immediately if it was the last one.
      OnFinishTween(vCtrl);      
    }   
  }

  protected virtual void OnFinishTween(TM_NumberCtrl vCtrl)
  {
    if (vCtrl != null) {
      vCtrl.a_bFinished = true;
    }

    // OnFinishAll runs every time this point is reached with no unfinished enabled control left.
    if (GetNext() == null) {
      OnFinishAll();
    }
  }

  protected virtual void OnFinishAll()
  {
    if (m_vFinishDelegates == null) {      
      return;      
    }
    
    for (int i = 0; i < m_vFinishDelegates.Length; ++i) {      
      if (m_vFinishDelegates[i] != null) {        
        m_vFinishDelegates[i].Execute();        
      }      
    }
  }

  protected virtual void ResetNumberCtrl(TM_NumberCtrl vCtrl, int iDamage)
  {
    if (vCtrl == null) {
      return;
    }

    // A zero value hides the control by marking it finished and disabled so GetNext skips it; any
    // nonzero value, negatives included, resets the control and enables it.
    if (iDamage != 0) {
      vCtrl.a_bFinished = false;      
      vCtrl.a_bEnabled = true;      
      vCtrl.Reset(iDamage);      
    } else {      
      vCtrl.a_bFinished = true;      
      vCtrl.a_bEnabled = false;
    }
  }

  protected virtual TM_NumberCtrl GetNext()
  {
    TM_NumberCtrl daCtrl = GetNext(m_vDAMAGEs);    
    // Damage-type controls take priority, and element controls are returned only after every
    // enabled damage control has finished.
    return daCtrl != null ? daCtrl : GetNext(m_vElements);
  }

  
  protected virtual TM_NumberCtrl GetNext(TM_NumberCtrl[] vCtrls)
  {
    if (vCtrls == null) {      
      return null;      
    }
    
    for (int i = 0; i < vCtrls.Length; ++i) {      
      if (vCtrls[i] != null && !vCtrls[i].a_bFinished && vCtrls[i].a_bEnabled) {        
        return vCtrls[i];        
      }     
    }

      return null;   
  }

  public virtual void ResetElementDamage(TM_ElementType eType, int iDamage)
  {
    // Controls are indexed by the enum value, and values past the array end are ignored.
    if (m_vElements == null || (int)eType >= m_vElements.Length) {
      return;      
    }

    ResetNumberCtrl(m_vElements[(int)eType], iDamage);
  }

  public virtual void ResetDamage(TM_DamageType eType, int iDamage)
  {
    if (m_vDAMAGEs == null || (int)eType >= m_vDAMAGEs.Length) {     
      return;      
    }

    ResetNumberCtrl(m_vDAMAGEs[(int)eType], iDamage);
  }

  public virtual void Exec()
  {
    // At least five damage controls are required; with fewer, nothing starts.
    if (m_vDAMAGEs == null || m_vDAMAGEs.Length < 5) {      
      return;      
    }    
    
    // Only the first enabled control among indexes 0 to 4 starts here; the rest wait for
    // InvokeNext.
    for (int i = 0; i < 5; ++i) {      
      if (m_vDAMAGEs[i] != null && m_vDAMAGEs[i].a_bEnabled) {        
        InvokeCtrl(m_vDAMAGEs[i]);
        break;
      }      
    }

    CleanupBundle();

    // Every enabled control's transform is passed to EntryTranform, elements first and then damage
    // types.
    AddNumberCtrl(m_vElements);
    AddNumberCtrl(m_vDAMAGEs);    
  }

  protected virtual void AddNumberCtrl(TM_NumberCtrl[] vCtrls)
  {
    if (vCtrls == null) {      
      return;      
    }
    
    for (int i = 0; i < vCtrls.Length; ++i) {      
      if (vCtrls[i] != null && vCtrls[i].a_bEnabled) {        
        EntryTranform(vCtrls[i].transform, false);       
      }     
    }
  }
}
