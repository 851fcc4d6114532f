using System;
using System.Collections.Generic;
using UnityEngine;

// List of rows made from _itemPrefab under this object, named by index ("0", "1", ...) and filled by OnUpdateItem.
// Rows are laid out _itemOffset apart with the focused row at the list's origin.
public class CUIListView : MonoBehaviour
{
    #region Variables
    public GameObject _itemPrefab;
    public Vector3 _itemOffset = new Vector3(0f, -100f, 0f);

    public Action<int, GameObject> OnUpdateItem;
    public Func<int> OnGetItemCount;

    private LinkedList<CListViewItem> _items = new LinkedList<CListViewItem>();
    private int _focusIndex;
    #endregion

    #region Methods
    public void Init()
    {
        Reset();
        Refresh();
    }

    // 스크롤 처음으로
    public void Reset()
    {
        SetFocus(0);
    }

    // 개수 다시 받아서 줄 추가/삭제 후 전부 갱신
    public void Refresh()
    {
        // OnGetItemCount and OnUpdateItem must be set before Init or Refresh. Rows are removed and
        // added only at the end, so indices stay 0..count-1; a count of 0 destroys every row.
        int count = OnGetItemCount();
        while (_items.Count > count)
        {
            Destroy(_items.Last.Value.m_GameObject);
            _items.RemoveLast();
        }
        while (_items.Count < count)
        {
            GameObject go = Instantiate(_itemPrefab);
            // Named and indexed before AddLast, so _items.Count here equals the new row's index.
            go.name = _items.Count.ToString();
            go.transform.parent = transform;
            go.SetActive(true);
            _items.AddLast(new CListViewItem(go, _items.Count));
        }
        foreach (CListViewItem item in _items)
            OnUpdateItem(item.m_Index, item.m_GameObject);
        // The focus index is kept even if it now lies past the last row.
        SetFocus(_focusIndex);
    }

    /// <summary>
    /// Index is not clamped. With _itemOffset (0,-100,0) and focus 2, row 0 sits at (0,200,0) and
    /// row 4 at (0,-200,0).
    /// </summary>
    public void SetFocus(int index)
    {
        _focusIndex = index;
        foreach (CListViewItem item in _items)
            item.m_GameObject.transform.localPosition = _itemOffset * (item.m_Index - _focusIndex);
    }

    /// <summary>
    /// The move is immediate, so onFinished runs before this returns.
    /// </summary>
    public void SetFocusOnCenter(int index, Action onFinished = null)
    {
        SetFocus(index);
        if (null != onFinished)
            onFinished();
    }

    public GameObject GetItem(int index)
    {
        foreach (CListViewItem item in _items)
        {
            if (item.m_Index == index)
                return item.m_GameObject;
        }
        return null;
    }

    /// <summary>
    /// Returns the live list; changing it changes the view.
    /// </summary>
    public LinkedList<CListViewItem> GetList()
    {
        return _items;
    }
    #endregion
}
