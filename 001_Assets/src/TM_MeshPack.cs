/*
 * Captures the renderable parts of a renderer into serialized fields: shared materials and mesh,
 * and for a skinned mesh also its local bounds, root bone and bone list. Each Reset calls Clear
 * first, so materials, mesh, bones and root bone from an earlier capture are dropped; the
 * MeshRenderer overload leaves bones null and the root bone 0.
 */
using UnityEngine;
using System;

[Serializable]
public class TM_MeshPack
{
    [SerializeField]
    protected Material[] m_vMaterials = null;
    [SerializeField]
    protected int[] m_vBones = null;
    [SerializeField]
    protected Mesh m_vMesh = null;
    [SerializeField]
    protected int m_iRootBone = 0;
    [SerializeField]
    protected Bounds m_vBounds;
    public TM_MeshPack() { }
    public void Reset(MeshRenderer vRenderer, MeshFilter vMesh)
    {
        Clear();
        if(vRenderer != null)
            m_vMaterials = vRenderer.sharedMaterials;
        if(vMesh != null)
            m_vMesh = vMesh.sharedMesh;
    }
    public void Reset(SkinnedMeshRenderer vMesh = null)
    {
        Clear();
        if(vMesh == null)
            return;
        if(vMesh.bones != null)
        {
            // Bones and the root bone are kept only as Animator.StringToHash values of their
            // names, so the pack holds no Transform references and two bones with the same name
            // get the same hash.
            m_vBones = new int[vMesh.bones.Length];
            for(int i = 0; i < vMesh.bones.Length; ++i)
                m_vBones[i] = Animator.StringToHash(vMesh.bones[i].name);
        }
        if(vMesh.rootBone != null)
            m_iRootBone = Animator.StringToHash(vMesh.rootBone.name);
        m_vMaterials = vMesh.sharedMaterials;
        m_vMesh = vMesh.sharedMesh;
        m_vBounds = vMesh.localBounds;
    }
    protected void Clear()
    {
        m_vMaterials = null;
        m_vBones = null;
        m_vMesh = null;
        m_iRootBone = 0;
    }
    public Material[] a_vMaterials { get { return m_vMaterials; } }
    public Bounds a_vBounds { get { return m_vBounds; } }
    public int a_iRootBone { get { return m_iRootBone; } }
    public int[] a_vBones { get { return m_vBones; } }
    public Mesh a_vMesh { get { return m_vMesh; } }
}
