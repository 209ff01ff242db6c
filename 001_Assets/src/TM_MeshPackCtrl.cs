/*
 * Component exposing a serialized TM_MeshPack, created empty by default, through a read-only
 * property.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Mesh Package Ctrl")]
public class TM_MeshPackCtrl : TM_SimpleComp
{
    [SerializeField]
    protected TM_MeshPack m_vMeshPack = new TM_MeshPack();

    public TM_MeshPack a_vMeshPack
    {
        get
        {
            return m_vMeshPack;
        }
    }
}
