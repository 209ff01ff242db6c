/*
 * Empty manager base that only derives from TM_OBJBase and is hidden from the component menu.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TM_MGRBase : TM_OBJBase
{
}
