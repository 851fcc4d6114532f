/*
 * Shows the local and server CPlayerData side by side and passes the chosen one to
 * LoginManager.SyncData. Open stores both by DATA_SYNC_INFO index and writes wave, coin, meat and
 * hearts to the matching label. It then hides the loading screen and shows the popup, which
 * ClickChoice hides again.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 로컬 데이터와 서버 데이터가 다를 때 어느 쪽을 쓸지 고르는 팝업.
/// </summary>
public class DataSyncManager : SingletonMonoBehaviour<DataSyncManager>
{
    public GameObject _popup;
    public UILabel[] _infoLabels;                                   // DATA_SYNC_INFO 순서 : 로컬, 서버

    private CPlayerData[] _data = new CPlayerData[2];
    private StringBuilder _sb = new StringBuilder();

    protected override void Awake()
    {
        base.Awake();
    }

    public void Open(CPlayerData local, CPlayerData server)
    {
        _data[(int)DATA_SYNC_INFO.LOCAL] = local;
        _data[(int)DATA_SYNC_INFO.SERVER] = server;
        MessageManager message = SingletonMonoBehaviour<MessageManager>.Instance;
        for (int i = 0; i < _data.Length; i++)
        {
            _sb.Length = 0;
            _sb.AppendFormat(message.GetMessage(40), _data[i]._currentWave).Append('\n');
            // The format #,##0 groups thousands, so 12345 coins show as "12,345" in an English
            // culture, and 0 shows as "0".
            _sb.Append(message.GetMessage(8)).AppendFormat(" {0:#,##0}\n", _data[i]._coin);
            _sb.Append(message.GetMessage(9)).AppendFormat(" {0:#,##0}\n", _data[i]._meat);
            _sb.Append(message.GetMessage(10)).AppendFormat(" {0:#,##0}", _data[i]._heart);
            _infoLabels[i].text = _sb.ToString();
        }
        SingletonMonoBehaviour<GameManager>.Instance.OffLoading();
        _popup.SetActive(true);
    }

    // 고른 쪽 (param : DATA_SYNC_INFO) 으로 동기화 -> 서버에도 기록된다.
    private void ClickChoice(string param)
    {
        _popup.SetActive(false);
        // param must be "0" or "1"; anything else throws while parsing or indexing.
        SingletonMonoBehaviour<LoginManager>.Instance.SyncData(_data[Convert.ToInt32(param)]);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
