/*
 * Picks the display language and returns localized text from two GameData tables, "message" and
 * "loading". SetLanguage must run before lookups to choose _language, and LoadMessage must run to
 * fill the row lists. Each row is a Hashtable keyed by a three-letter language column, and both
 * getters build that key from _language into one shared StringBuilder.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MessageManager : SingletonMonoBehaviour<MessageManager>
{
    /// <summary>
    /// Only SetLanguage assigns this.
    /// </summary>
    public LANGUAGE _language { get; private set; }

    /// <summary>
    /// Rows from the "message" table, indexed by message number. It stays null until LoadMessage
    /// runs.
    /// </summary>
    private List<Hashtable> _messageList;
    private StringBuilder _query;
    /// <summary>
    /// A reused buffer for the column key. It is cleared at the start of each lookup.
    /// </summary>
    private StringBuilder _languageCode = new StringBuilder();

    private List<Hashtable> _loadingList;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The saved value is a raw SystemLanguage number, not a LANGUAGE value. That number is mapped
    /// on every call, so the two switches must keep the same mapping. All three Chinese variants
    /// map to CHN, and any unlisted language maps to ENG.
    /// </summary>
    public void SetLanguage()
    {
        if (EncryptedPlayerPrefs.HasKey("language") == true)
        {
            switch ((SystemLanguage)EncryptedPlayerPrefs.GetInt("language"))
            {
                case SystemLanguage.Korean:         _language = LANGUAGE.KOR; break;
                case SystemLanguage.English:        _language = LANGUAGE.ENG; break;
                case SystemLanguage.Spanish:        _language = LANGUAGE.ESP; break;
                case SystemLanguage.French:         _language = LANGUAGE.FRE; break;
                case SystemLanguage.German:         _language = LANGUAGE.DEA; break;
                case SystemLanguage.Portuguese:     _language = LANGUAGE.POR; break;
                case SystemLanguage.Russian:        _language = LANGUAGE.RUS; break;
                case SystemLanguage.Japanese:       _language = LANGUAGE.JAP; break;
                case SystemLanguage.Chinese:        _language = LANGUAGE.CHN; break;
                case SystemLanguage.ChineseSimplified:  _language = LANGUAGE.CHN; break;
                case SystemLanguage.ChineseTraditional: _language = LANGUAGE.CHN; break;
                case SystemLanguage.Thai:           _language = LANGUAGE.THA; break;
                case SystemLanguage.Indonesian:     _language = LANGUAGE.IDS; break;
                case SystemLanguage.Vietnamese:     _language = LANGUAGE.VIT; break;
                case SystemLanguage.Italian:        _language = LANGUAGE.ITA; break;
                default:                            _language = LANGUAGE.ENG; break;
            }
        }
        else
        {
            SystemLanguage language = Application.systemLanguage;
            switch (language)
            {
                case SystemLanguage.Korean:         _language = LANGUAGE.KOR; break;
                case SystemLanguage.English:        _language = LANGUAGE.ENG; break;
                case SystemLanguage.Spanish:        _language = LANGUAGE.ESP; break;
                case SystemLanguage.French:         _language = LANGUAGE.FRE; break;
                case SystemLanguage.German:         _language = LANGUAGE.DEA; break;
                case SystemLanguage.Portuguese:     _language = LANGUAGE.POR; break;
                case SystemLanguage.Russian:        _language = LANGUAGE.RUS; break;
                case SystemLanguage.Japanese:       _language = LANGUAGE.JAP; break;
                case SystemLanguage.Chinese:        _language = LANGUAGE.CHN; break;
                case SystemLanguage.ChineseSimplified:  _language = LANGUAGE.CHN; break;
                case SystemLanguage.ChineseTraditional: _language = LANGUAGE.CHN; break;
                case SystemLanguage.Thai:           _language = LANGUAGE.THA; break;
                case SystemLanguage.Indonesian:     _language = LANGUAGE.IDS; break;
                case SystemLanguage.Vietnamese:     _language = LANGUAGE.VIT; break;
                case SystemLanguage.Italian:        _language = LANGUAGE.ITA; break;
                default:                            _language = LANGUAGE.ENG; break;
            }
            // 디폴트 언어 저장
            EncryptedPlayerPrefs.SetInt("language", (int)language);
        }
    }

    /// <summary>
    /// Fills both lists from GameData queries. These lists are what GetMessage and GetLoadingMsg
    /// read from.
    /// </summary>
    public void LoadMessage()
    {
        _query = new StringBuilder("select * from message");
        _messageList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_query.ToString());
        if (_messageList.Count <= 0)
        {
        }
        _query.Length = 0;

        _query = new StringBuilder("select * from loading");
        _loadingList = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_query.ToString());
        if (_loadingList.Count <= 0)
        {
        }
    }

    /// <summary>
    /// Returns an empty string when LoadMessage has not run or the index is past the end of the
    /// list. For example, with _language set to JAP, GetMessage(5) returns the value in column
    /// "jap" of row 5.
    /// </summary>
    public string GetMessage(int index)
    {
        if (_messageList == null)
        {
            return string.Empty;
        }
        if (index < _messageList.Count)
        {
            _languageCode.Length = 0;
            switch (_language)
            {
                case LANGUAGE.KOR: _languageCode.Append("kor"); break;
                case LANGUAGE.ENG: _languageCode.Append("eng"); break;
                case LANGUAGE.ESP: _languageCode.Append("esp"); break;
                case LANGUAGE.FRE: _languageCode.Append("fre"); break;
                case LANGUAGE.DEA: _languageCode.Append("dea"); break;
                case LANGUAGE.POR: _languageCode.Append("por"); break;
                case LANGUAGE.RUS: _languageCode.Append("rus"); break;
                case LANGUAGE.JAP: _languageCode.Append("jap"); break;
                case LANGUAGE.CHN: _languageCode.Append("chn"); break;
                case LANGUAGE.THA: _languageCode.Append("tha"); break;
                case LANGUAGE.IDS: _languageCode.Append("ids"); break;
                case LANGUAGE.VIT: _languageCode.Append("vit"); break;
                case LANGUAGE.ITA: _languageCode.Append("ita"); break;
                // Every LANGUAGE handled by SetLanguage has its own case, so this default only
                // covers other enum values.
                default: _languageCode.Append("eng"); break;
            }
            return _messageList[index][_languageCode.ToString()].ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so index runs from 0 to Count - 1.
    /// There is no null check, so LoadMessage must have filled at least one loading row first.
    /// </summary>
    public string GetLoadingMsg()
    {
        int index = UnityEngine.Random.Range(0, _loadingList.Count);

        _languageCode.Length = 0;
        switch (_language)
        {
            case LANGUAGE.KOR: _languageCode.Append("kor"); break;
            case LANGUAGE.ENG: _languageCode.Append("eng"); break;
            case LANGUAGE.ESP: _languageCode.Append("esp"); break;
            case LANGUAGE.FRE: _languageCode.Append("fre"); break;
            case LANGUAGE.DEA: _languageCode.Append("dea"); break;
            case LANGUAGE.POR: _languageCode.Append("por"); break;
            case LANGUAGE.RUS: _languageCode.Append("rus"); break;
            case LANGUAGE.JAP: _languageCode.Append("jap"); break;
            case LANGUAGE.CHN: _languageCode.Append("chn"); break;
            case LANGUAGE.THA: _languageCode.Append("tha"); break;
            case LANGUAGE.IDS: _languageCode.Append("ids"); break;
            case LANGUAGE.VIT: _languageCode.Append("vit"); break;
            case LANGUAGE.ITA: _languageCode.Append("ita"); break;
            default: _languageCode.Append("eng"); break;
        }
        return _loadingList[index][_languageCode.ToString()].ToString();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
