/*
 * Tags a chat channel choice with a serialized number; IsNumber returns this transform when it
 * matches the given index, otherwise null.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Chatting Channel Selector Ctrl")]
public class TM_ChattingChannelSelectorCtrl : TM_SimpleComp
{
    [SerializeField]
    protected byte m_btSelectNumber;

    public Transform IsNumber(int iIndex)
    {
        return (m_btSelectNumber == iIndex) ? transform : null;
    }

    public byte a_btSelectNumber 
    { 
        get { return m_btSelectNumber; } 
    }
}
