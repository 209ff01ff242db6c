/*
 * Base network object whose host type is None unless a subclass overrides it.
 */
using UnityEngine;
using SimpleJSON;
using M4NetCommon;

public class TM_NetOBJ
{
    public TM_NetOBJ() { }
    public virtual TM_NetOBJType a_eNetHostTYPE { get { return TM_NetOBJType.None; } }
}
