/*
 * Provides shared helpers for game objects: material handling through TM_MaterialCtrl, tween
 * playback, activation, destruction, transform reset, panel alpha and audio. The protected helpers
 * skip null arrays or components. The public material wrappers look up TM_MaterialCtrl either on
 * this object alone or on it and its children, then delegate to those helpers. The Replace methods
 * apply a material set and then back it up, so the backup holds the set that was just applied.
 */
using UnityEngine;

//
//	Class
//
////////////////////////////////////////////////

// 일반 게임오브젝트 컨트롤러

////////////////////////////////////////////////
[AddComponentMenu("TMComponent/GameObject Ctrl")]
public class TM_GameObjCtrl : TM_SimpleComp
{
////////////////////////////////////////////////
//
// Material
//
////////////////////////////////////////////////
		protected void ChangeRendererMaterials(TM_MaterialCtrl[] vCtrls, int iSetID)
		{
			if(vCtrls==null)		return;

			// Each element goes through the single-item helper, so null entries inside the array
			// are skipped as well.
			for(int i=0;i<vCtrls.Length;i++)	ChangeRendererMaterial(vCtrls[i], iSetID);
		}
		protected void ChangeRendererMaterial(TM_MaterialCtrl vCtrl, int iSetID)
		{
			if(vCtrl==null)		return;		

			vCtrl.ResetMaterials(iSetID);

		}

		protected void BackupRendererMaterials(TM_MaterialCtrl[] vCtrls)
		{
			if(vCtrls==null)		return;

			for(int i=0;i<vCtrls.Length;i++)	BackupRendererMaterial(vCtrls[i]);
		}
		protected void BackupRendererMaterial(TM_MaterialCtrl vCtrl)
		{
			if(vCtrl==null)		return;			
			vCtrl.Backup();
		}

		protected void RestoreRendererMaterials(TM_MaterialCtrl[] vCtrls)
		{
			if(vCtrls==null)		return;

			for(int i=0;i<vCtrls.Length;i++)	RestoreRendererMaterial(vCtrls[i]);
		}
		protected void RestoreRendererMaterial(TM_MaterialCtrl vCtrl)
		{
			if(vCtrl!=null)		vCtrl.Restore();
		}

////////////////////////////////////////////////
//
// UI PlayTween
//
////////////////////////////////////////////////	    
		protected void PlayTween(UIPlayTween vCtrl, bool bForward)
		{
			if(vCtrl != null) vCtrl.Play(bForward);
		}
		
////////////////////////////////////////////////
//
// Object Enable/Disable
//
////////////////////////////////////////////////
		protected virtual void EnableObject(bool bEnable)
		{	
			// Unity's overloaded null check also treats a destroyed object as null. EnableObject
			// is virtual, so a subclass can change what Enable and Disable do.
			if(gameObject != null)
				gameObject.SetActive (bEnable);				
		}

		public void Disable()
		{
			EnableObject(false);
		}
		
		public void Enable()
		{	
			EnableObject(true);
		}

///////////////////////////////////////////////////////////////////////////
//
//  Destroy 
//
///////////////////////////////////////////////////////////////////////////     
		public void Destroy()
		{		
				// This resolves to UnityEngine.Object.Destroy, which removes the GameObject at the
				// end of the frame and does not go through the UI manager that DestroyUI uses.
				Destroy (gameObject);
		}

		public void DestroyUI()
		{		
			// When there is no current UI, the object is left in place.
			if(TM_UIBase.a_vCurrentUI != null)
				TM_UIBase.a_vCurrentUI.DestroyUI(gameObject);
				
		}

////////////////////////////////////////////////
//
// Transform
//
////////////////////////////////////////////////
		public void ResetTransform()
		{
			// All three values are local, so the object takes its parent's rotation, position and
			// scale.
			transform.localRotation	= Quaternion.identity;
			transform.localPosition	= Vector3.zero;
			transform.localScale	= Vector3.one;
		}

////////////////////////////////////////////////
//
// UIBase
//
////////////////////////////////////////////////
		public void ResetPanelAlphaToZero()
		{
            UIPanel pUIPanel = GetComponent<UIPanel>();
            if (pUIPanel != null)
            {
                pUIPanel.alpha = 0f;
            }
		}

////////////////////////////////////////////////
//
// Audio
//
////////////////////////////////////////////////
		public void PlayAudio(AudioSource vAudio)
		{
			if(vAudio!=null) vAudio.Play();
		}

////////////////////////////////////////////////
//
// UIPlayTween
//
////////////////////////////////////////////////
		public void PlayTweenForward()
		{
			// This uses the UIPlayTween on this object only; if there is none, PlayTween does
			// nothing.
			PlayTween((UIPlayTween)GetComponent(typeof(UIPlayTween)), true);
		}

		public void PlayTweenBackward()
		{
			PlayTween((UIPlayTween)GetComponent(typeof(UIPlayTween)), false);
		}

////////////////////////////////////////////////
//
// Material
//
////////////////////////////////////////////////
		public void ReplaceMaterials(int iSetID)
		{	

			// GetComponentsInChildren includes this object and its active children, and it returns
			// an empty array rather than null when nothing matches.
			TM_MaterialCtrl[] vCtrls = GetComponentsInChildren<TM_MaterialCtrl>() ;

			if(vCtrls==null)		return;

			// Change comes before Backup so the backup captures the set that was just applied.
			ChangeRendererMaterials(vCtrls, iSetID);
			BackupRendererMaterials(vCtrls);
		}

		public void ReplaceMaterial(int iSetID)
		{	
			// 자신의 Material 정보를 얻어온다
			TM_MaterialCtrl vCtrl = GetComponent<TM_MaterialCtrl>() ;

			if(vCtrl==null)		return;

			ChangeRendererMaterial(vCtrl, iSetID);
			BackupRendererMaterial(vCtrl);

		}

		public void ChangeMaterials(int iSetID)
		{	
			TM_MaterialCtrl[] vCtrls = GetComponentsInChildren<TM_MaterialCtrl>() ;

			ChangeRendererMaterials(vCtrls, iSetID);
		}

		public void ChangeMaterial(int iSetID)
		{
			TM_MaterialCtrl vCtrl = GetComponent<TM_MaterialCtrl>() ;
			
			ChangeRendererMaterial(vCtrl, iSetID);
		}

		public void BackupMaterials()
		{
			TM_MaterialCtrl[] vCtrls = GetComponentsInChildren<TM_MaterialCtrl>() ;
			
			BackupRendererMaterials(vCtrls);
		}

		public void BackupMaterial()
		{
			TM_MaterialCtrl vCtrl = GetComponent<TM_MaterialCtrl>() ;
			
			BackupRendererMaterial(vCtrl);
		}

		public void RestoreMaterials()
		{
			TM_MaterialCtrl[] vCtrls = GetComponentsInChildren<TM_MaterialCtrl>() ;
			
			RestoreRendererMaterials(vCtrls);
		}

		public void RestoreMaterial()
		{
			TM_MaterialCtrl vCtrl = GetComponent<TM_MaterialCtrl>() ;
			
			RestoreRendererMaterial(vCtrl);
		}

	
}
