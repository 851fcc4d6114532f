using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Per-pool record. _currentCount counts objects waiting in _queue; _wholeCount counts every
/// instance made for the pool. Being a struct, any change must be written back into the dictionary,
/// as each method here does.
/// </summary>
public struct PoolDataStruct
{
    public GameObject _prefab;
    public int _wholeCount;
    public int _currentCount;
    public Queue<CObject> _queue;
    public POOL_NAME _poolName;

    public PoolDataStruct(GameObject prefab, int count, POOL_NAME name)
    {
        _prefab = prefab;
        _wholeCount = count;
        _currentCount = count;
        _queue = new Queue<CObject>();
        _poolName = name;
    }
}
/// <summary>
/// Pools of CObject keyed by POOL_NAME, each loaded from Resources on first use.
/// </summary>
public class ObjectPool : SingletonMonoBehaviour<ObjectPool>
{
    #region Variables

    private const string _path = "Prefab/ObjectPool/";

    private Dictionary<POOL_NAME, PoolDataStruct> _poolDictionary;
    private PoolDataStruct _returnData;
    private CObject _returnValue;

    private GameObject _prefab;

    private GameObject _poolObject;

    public Texture2D[] _bloodGroundTextures;

    private StringBuilder _sb = new StringBuilder();
    #endregion

    #region Monobehavior
    protected override void Awake()
    {
        base.Awake();
        _poolDictionary = new Dictionary<POOL_NAME, PoolDataStruct>();
    }

    #endregion

    #region Methods

    public void Init()
    {
        ClearAll();
        CreateObject(POOL_NAME.FEEDBACK, 1);
        // When the FEEDBACK prefab loads, _poolObject is that instance, so only it is kept across
        // scene loads.
        DontDestroyOnLoad(_poolObject);     //씬 로딩 전에 만들어지므로 다음 씬까지 유지
    }
    /// <summary>
    /// Does nothing if the pool already exists or the prefab is not found, so a second call never
    /// grows a pool. New instances are not deactivated here.
    /// </summary>
    public void CreateObject(POOL_NAME poolName, int count)
    {
        if (_poolDictionary.ContainsKey(poolName))
            return;

        _sb.Length = 0;

        // For example, FEEDBACK loads "Prefab/ObjectPool/FEEDBACK".
        _prefab = Resources.Load<GameObject>(_sb.AppendFormat("{0}{1}", _path, poolName.ToString()).ToString());

        if (null == _prefab)
            return;

        _returnData = new PoolDataStruct(_prefab, count, poolName);

        for (int i = 0; i < count; i++)
        {
            _poolObject = Instantiate(_prefab);
            _returnValue = _poolObject.GetComponent<CObject>();
            _returnData._queue.Enqueue(_returnValue);
        }
        _poolDictionary.Add(poolName, _returnData);
    }

    /// <summary>
    /// An object for an unknown pool is left as it is, neither deactivated nor queued.
    /// </summary>
    public void ReturnObject(POOL_NAME poolName, CObject obj)
    {
        if (_poolDictionary.ContainsKey(poolName))
        {
            _returnData = _poolDictionary[poolName];
            _returnData._currentCount++;

            obj._gameobject.SetActive(false);

            _returnData._queue.Enqueue(obj);
            _poolDictionary[poolName] = _returnData;
        }
    }

    /// <summary>
    /// Makes a one-object pool on first use. With an empty queue a fresh instance is made and added
    /// to _wholeCount, but it is not queued until returned.
    /// </summary>
    public CObject GetObject(POOL_NAME poolName)
    {
        if (!_poolDictionary.ContainsKey(poolName))
            CreateObject(poolName, 1);

        _returnData = _poolDictionary[poolName];

        if (_returnData._currentCount > 0)
        {
            _returnData._currentCount--;
            _returnValue = _returnData._queue.Dequeue();
            _poolDictionary[poolName] = _returnData;
        }
        else
        {
            _poolObject = Instantiate(_returnData._prefab);
            _returnValue = _poolObject.GetComponent<CObject>();
            _returnData._wholeCount++;
            _poolDictionary[poolName] = _returnData;
        }
        return _returnValue;
    }

    /// <summary>
    /// Drops the pool without destroying its queued objects, unlike ClearAll.
    /// </summary>
    public void ReleaseObject(POOL_NAME poolName)
    {
        if (_poolDictionary.ContainsKey(poolName))
        {
            _returnData = _poolDictionary[poolName];
            _returnData._queue.Clear();
            _poolDictionary.Remove(poolName);
        }
    }

    public void ClearAll()
    {
        // Destroys only queued objects; ones handed out and not returned are left alone.
        IEnumerator valueEnumerator = _poolDictionary.Values.GetEnumerator();
        while (valueEnumerator.MoveNext())
        {
            _returnData = (PoolDataStruct)valueEnumerator.Current;

            while (_returnData._queue.Count > 0)
            {
                Destroy(_returnData._queue.Dequeue()._gameobject);
            }
            _returnData._queue.Clear();
        }
        _poolDictionary.Clear();
    }
    /// <summary>
    /// Like ClearAll but keeps pools named in ignore; each argument must be a POOL_NAME or the cast
    /// throws.
    /// </summary>
    public void ClearAll(params object[] ignore)
    {
        List<POOL_NAME> ignoreList = new List<POOL_NAME>();
        List<POOL_NAME> clearList = new List<POOL_NAME>();

        for (int i = 0; i < ignore.Length; i++)
        {
            ignoreList.Add((POOL_NAME)ignore[i]);
        }

        // Names are collected first and removed afterwards, since removing entries while
        // enumerating the values would throw.
        IEnumerator valueEnumerator = _poolDictionary.Values.GetEnumerator();
        while (valueEnumerator.MoveNext())
        {
            _returnData = (PoolDataStruct)valueEnumerator.Current;

            bool isIgnore = false;

            for (int i = 0; i < ignoreList.Count; i++)
            {
                if (ignoreList[i].Equals(_returnData._poolName))
                {
                    isIgnore = true;
                    break;
                }
            }

            if (!isIgnore)
            {
                clearList.Add(_returnData._poolName);
            }
        }

        for (int i = 0; i < clearList.Count; i++)
        {
            while (_poolDictionary[clearList[i]]._queue.Count > 0)
            {
                Destroy(_poolDictionary[clearList[i]]._queue.Dequeue()._gameobject);
            }
            _poolDictionary[clearList[i]]._queue.Clear();
            _poolDictionary.Remove(clearList[i]);

        }
    }
    #endregion

    #region Delegates
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion
}
