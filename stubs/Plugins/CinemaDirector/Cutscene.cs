// Stand-in for the Cinema Director cutscene plug-in (not its code): a cutscene plays the items below it in
// time order over the engine's frames, then stops, restores what its revertable items cached, and says so.
using System;
using System.Collections.Generic;
using System.Linq;
using CinemaDirector.Helpers;
using UnityEngine;

namespace CinemaDirector
{
	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

	public class Cutscene : MonoBehaviour
	{
		[SerializeField] private float duration;      // 0: until the last item ends

		private bool m_bPlaying;
		private float m_fRunningTime;
		private float m_fDuration;
		private List<CutsceneItem> m_vItems = new List<CutsceneItem>();
		private readonly HashSet<CutsceneItem> m_vStarted = new HashSet<CutsceneItem>();
		private readonly HashSet<CutsceneItem> m_vDone = new HashSet<CutsceneItem>();
		private readonly List<RevertInfo> m_vRevertCache = new List<RevertInfo>();

		public event CutsceneHandler CutsceneFinished;

		public float Duration
		{
			get
			{
				if (duration > 0f)
				{
					return duration;
				}
				float fEnd = 0f;
				foreach (CutsceneItem vItem in GetComponentsInChildren<CutsceneItem>(true))
				{
					fEnd = Mathf.Max(fEnd, vItem.a_fEndTime);
				}
				return fEnd;
			}
		}

		public void Play()
		{
			if (m_bPlaying)
			{
				return;
			}
			m_vItems = GetComponentsInChildren<CutsceneItem>(true).OrderBy(vItem => vItem.a_fFireTime).ToList();
			m_vStarted.Clear();
			m_vDone.Clear();
			m_vRevertCache.Clear();
			foreach (CutsceneItem vItem in m_vItems)
			{
				IRevertable vRevertable = vItem as IRevertable;
				if (vRevertable != null && vRevertable.RuntimeRevertMode == RevertMode.Revert)
				{
					m_vRevertCache.AddRange(vRevertable.CacheState() ?? new RevertInfo[0]);
				}
			}
			m_fDuration = Duration;
			m_fRunningTime = 0f;
			m_bPlaying = true;
			Advance(0f);
		}

		public void Stop()
		{
			if (!m_bPlaying)
			{
				return;
			}
			m_bPlaying = false;
			m_fRunningTime = 0f;
			foreach (RevertInfo vInfo in m_vRevertCache)
			{
				vInfo.Revert();
			}
			m_vRevertCache.Clear();
			if (CutsceneFinished != null)
			{
				CutsceneFinished(this, new CutsceneEventArgs());
			}
		}

		private void Update()
		{
			if (!m_bPlaying)
			{
				return;
			}
			m_fRunningTime = Mathf.Min(m_fRunningTime + Time.deltaTime, m_fDuration);
			Advance(Time.deltaTime);
			if (m_bPlaying && m_fRunningTime >= m_fDuration)
			{
				Stop();
			}
		}

		// Fires every event whose time has come and runs every action whose span the running time reaches.
		private void Advance(float fDeltaTime)
		{
			foreach (CutsceneItem vItem in m_vItems)
			{
				if (!m_bPlaying || m_vDone.Contains(vItem) || vItem == null || m_fRunningTime < vItem.a_fFireTime)
				{
					continue;
				}
				List<Transform> vActors = vItem.GetActors();
				CinemaActorEvent vEvent = vItem as CinemaActorEvent;
				if (vEvent != null)
				{
					m_vDone.Add(vItem);
					foreach (Transform vActor in vActors)
					{
						if (vActor != null) vEvent.Trigger(vActor.gameObject);
					}
					continue;
				}
				CinemaActorAction vAction = vItem as CinemaActorAction;
				if (vAction == null)
				{
					continue;
				}
				bool bFirst = m_vStarted.Add(vItem);
				bool bEnded = m_fRunningTime >= vAction.a_fEndTime;
				float fTime = Mathf.Min(m_fRunningTime - vAction.a_fFireTime, vAction.a_fDuration);
				foreach (Transform vActor in vActors)
				{
					if (vActor == null) continue;
					if (bFirst) vAction.Trigger(vActor.gameObject);
					vAction.UpdateTime(vActor.gameObject, fTime, fDeltaTime);
					if (bEnded) vAction.End(vActor.gameObject);
				}
				if (bEnded)
				{
					m_vDone.Add(vItem);
				}
			}
		}
	}
}
