/*
 * Pairs a row's GameObject with its fixed index in the list.
 */
using UnityEngine;

// One row of CUIListView.
public class CListViewItem
{
    public GameObject m_GameObject;
    public int m_Index;

    public CListViewItem(GameObject go, int index)
    {
        m_GameObject = go;
        m_Index = index;
    }
}
