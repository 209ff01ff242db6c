/*
 * Serializable grip settings whose type, docking time, tension and docking count are set through
 * Unity serialization and exposed read-only.
 */
using System;
using UnityEngine;


[System.Serializable]
public class TM_Grip
{
    /// <summary>
    /// Defaults are none and zero; no member here changes these values after construction.
    /// </summary>
    [SerializeField]    protected   TM_GripType         m_eType			= TM_GripType.none;     public TM_GripType          a_eType			{   get   {  return  m_eType;		} }
    [SerializeField]    protected   float               m_fDockingTime	= 0.0f;                 public float                a_fDockingTime	{   get   {  return  m_fDockingTime;} }
    [SerializeField]    protected   float               m_fTension		= 0.0f;                 public float                a_fTension		{   get   {  return  m_fTension;	} }
    [SerializeField]    protected   int                 m_iDocking		= 0;                    public int                  a_iDocking		{   get   {  return  m_iDocking;	} }

	public TM_Grip()						{	}
}
