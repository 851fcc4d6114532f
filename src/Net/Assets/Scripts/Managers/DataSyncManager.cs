using UnityEngine;

/// <summary>
/// 로컬 데이터와 서버 데이터가 다를 때 어느 쪽을 쓸지 고르는 팝업.
/// </summary>
public class DataSyncManager : SingletonMonoBehaviour<DataSyncManager>
{
    protected override void Awake()
    {
        base.Awake();
    }

    public void Open(CPlayerData local, CPlayerData server)
    {
        // TODO: J5 show local vs. server, then LoginManager.SyncData(chosen)
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
