/*
 * Shows a deck popup for four catalogs of units (characters, weapons, houses and soldiers), loaded
 * once from game-data tables, and lets the player browse either owned units or units still for
 * sale. Awake caches widgets for every top panel and wires a list view whose item count and
 * contents come from _currentSelectData. Init rebuilds that list for the selected tab and search
 * mode, sorts it, picks a focus row and then calls TopRefresh to redraw the panel headers. Only
 * the character branch of TopRefresh sets the shared bonus factors, so it must run before the
 * weapon, house and soldier branches for their bonus figures to be current. One StringBuilder is
 * reused for every query, key and label, and each use clears it first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Singleton component. Every per-panel array is indexed by panel position, and the code uses
/// (int)_currentSelect as that same index, so the tab enum order and the order of _unitPanels have
/// to agree.
/// </summary>
public class UIDeck : SingletonMonoBehaviour<UIDeck>
{
    /// <summary>
    /// Current list mode. Changing it through SetSearchKind alone does not rebuild the list; Init
    /// has to be called afterwards.
    /// </summary>
    public SEARCH_KIND _searchKind { get; private set; }
    /// <summary>
    /// Per-panel widget caches filled in Awake. Each array has the same length as _unitPanels.
    /// </summary>
    private UISprite[] _backSpr;
    private UISprite[] _forwardSpr;
    private UISprite[] _shadowSpr;
    private UISprite[] _selectSpr;
    private UISprite[] _photoSpr;
    private UILabel[] _levelLb;
    /// <summary>
    /// These three caches stay null for panels that lack the matching child. TopRefresh writes
    /// attack labels for panels 0, 1 and 3-7, hp labels for panels 0, 2 and 3-7, and property
    /// sprites for panels 3-7, so those panels need those children.
    /// </summary>
    private UISprite[] _propertySpr;
    private UILabel[] _attackLb;
    private UILabel[] _hpLb;
    private UISlider[] _levelSlider;

    /// <summary>
    /// Two-entry style tables. Index 0 is a panel's idle look (cream tint, scale 1, depth 5) and
    /// index 1 is the selected look (white, scale 1.15, depth 6). Init applies index 1 and
    /// ClickUnit restores index 0.
    /// </summary>
    private Color[] _backColor = new Color[] { new Color(240 / 255f, 235 / 255f, 219 / 255f, 1f), Color.white };
    private Vector3[] _scale = new Vector3[] { Vector3.one, new Vector3(1.15f, 1.15f, 1f) };
    private int[] _panelDepth = new int[] { 5, 6 };
    /// <summary>
    /// Icon names picked by attack type: NEAR uses index 0 and FAR uses index 1.
    /// </summary>
    private static string[] _propertySprName = new string[] { "attack1_icon", "attack2_icon" };
    private int _count;
    /// <summary>
    /// Selected tab. Its integer value doubles as the index into _unitPanels and every cached
    /// widget array.
    /// </summary>
    private CURRENT_SELECT _currentSelect;

    public GameObject _popup;

    public UIPanel[] _unitPanels;
    public CUIListView _listView;
    public UILabel _contentsTitle;

    public ParticleSystem _unitPurchaseEffect;
    public ParticleSystem _unitUpgradeEffect;
    public ParticleSystem _unitUpgradeEffectSmall;

    /// <summary>
    /// Looks up each panel's children by fixed path. Back, Forward, Shadow, SelectSpr, Photo, Level
    /// and the Back/Back slider are required, because FindChild returning null there makes the
    /// GetComponent call throw. Property, Attack and Hp are optional.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _count = _unitPanels.Length;
        _backSpr = new UISprite[_count];
        _forwardSpr = new UISprite[_count];
        _shadowSpr = new UISprite[_count];
        _selectSpr = new UISprite[_count];

        _photoSpr = new UISprite[_count];
        _levelLb = new UILabel[_count];

        _propertySpr = new UISprite[_count];
        _attackLb = new UILabel[_count];
        _hpLb = new UILabel[_count];
        _levelSlider = new UISlider[_count];
        Transform panel = null;
        for (int i = 0; i < _count; i++)
        {
            panel = _unitPanels[i].transform;
            _backSpr[i] = panel.FindChild("Back").GetComponent<UISprite>();
            _forwardSpr[i] = panel.FindChild("Back/Forward").GetComponent<UISprite>();
            _shadowSpr[i] = panel.FindChild("Back/Shadow").GetComponent<UISprite>();
            _selectSpr[i] = panel.FindChild("Back/SelectSpr").GetComponent<UISprite>();
            
            _photoSpr[i] = panel.FindChild("Back/Forward/Photo").GetComponent<UISprite>();
            _levelLb[i] = panel.FindChild("Back/Level").GetComponent<UILabel>();
            if (panel.FindChild("Back/Forward/Property") != null)
                _propertySpr[i] = panel.FindChild("Back/Forward/Property").GetComponent<UISprite>();
            else
                _propertySpr[i] = null;
            if (panel.FindChild("Back/Attack/Label") != null)
                _attackLb[i] = panel.FindChild("Back/Attack/Label").GetComponent<UILabel>();
            else
                _attackLb[i] = null;
            if (panel.FindChild("Back/Hp/Label") != null)
                _hpLb[i] = panel.FindChild("Back/Hp/Label").GetComponent<UILabel>();
            else
                _hpLb[i] = null;
            _levelSlider[i] = panel.FindChild("Back/Back").GetComponent<UISlider>();
        }

        // Both callbacks are assigned before _listView.Init, so the list view can already query
        // item count and contents.
        _listView.OnUpdateItem = OnUpdateItem;
        _listView.OnGetItemCount = OnGetItemCount;

        _listView.Init();

        // The four catalog dictionaries are filled here; Init and TopRefresh both read them, so
        // this must finish before either runs.
        SetBaseData();

        // Start turns the popup off again, so it is hidden once startup ends and appears only
        // through Open.
        _popup.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        _popup.SetActive(false);
    }

    /// <summary>
    /// Shared scratch builder. Every user sets Length to 0 first, and another use between an Append
    /// and its ToString would mix the two texts.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();

    /// <summary>
    /// Catalog entries keyed by unit id, one dictionary per category, filled once by SetBaseData.
    /// </summary>
    private Dictionary<int, Unit_Info> _characterInfo = new Dictionary<int, Unit_Info>();
    private Dictionary<int, Unit_Info> _weaponInfo = new Dictionary<int, Unit_Info>();
    private Dictionary<int, Unit_Info> _houseInfo = new Dictionary<int, Unit_Info>();
    private Dictionary<int, Unit_Info> _soldierInfo = new Dictionary<int, Unit_Info>();
    /// <summary>
    /// Rows currently shown in the list view. Each Init rebuilds it, and OnUpdateItem and
    /// OnGetItemCount read it.
    /// </summary>
    private List<Unit_Info> _currentSelectData = new List<Unit_Info>();

    /// <summary>
    /// Iterator over the selected category's dictionary values; only Init uses it.
    /// </summary>
    private IEnumerator _dataEnumerator;
    /// <summary>
    /// Most recently fetched level table. Every query overwrites it, so it is read right after
    /// fetching.
    /// </summary>
    private List<Hashtable> _levelData;
    private IDnIDX[] _soldierIds;

    /// <summary>
    /// List row to focus. In SELECTED mode it enters Init holding an earlier _listIndex and leaves
    /// holding the sorted position.
    /// </summary>
    private int _focus;
    /// <summary>
    /// Character bonuses stored as fractions; for example, a character atk of 12.5 gives 0.125.
    /// Only the character branches of TopRefresh set them, so they stay zero until one of those
    /// branches runs.
    /// </summary>
    private float _playerAddAtk;
    private float _playerAddHp;

    /// <summary>
    /// Makes four passes: pass 0 reads the pig table into _characterInfo, pass 1 weapon, pass 2
    /// house and pass 3 soldier. Each row becomes one Unit_Info. A duplicate id makes
    /// Dictionary.Add throw ArgumentException. A missing required column (id, name, name_eng,
    /// picture, kind, price, value or index) makes ToString on the null Hashtable value throw.
    /// </summary>
    private void SetBaseData()
    {
        List<Hashtable> data = null;
        for (int loop = 0; loop < 4; loop++)
        {
            _sb.Length = 0;
            switch (loop)
            {
                case 0:
                    data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from pig WHERE valid = '1' orderby index").ToString());
                    break;
                case 1:
                    data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from weapon WHERE valid = '1' orderby index").ToString());
                    break;
                case 2:
                    data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from house WHERE valid = '1' orderby index").ToString());
                    break;
                case 3:
                    data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from soldier WHERE valid = '1' orderby index").ToString());
                    break;
            }
            for (int loop1 = 0; loop1 < data.Count; loop1++)
            {
                Unit_Info setData = new Unit_Info();
                _sb.Length = 0;
                setData._id = System.Convert.ToInt32(data[loop1][_sb.Append("id").ToString()].ToString());
                _sb.Length = 0;
                setData._name = data[loop1][_sb.Append("name").ToString()].ToString();
                _sb.Length = 0;
                setData._name_eng = data[loop1][_sb.Append("name_eng").ToString()].ToString();
                // Only the weapon pass reads the localized name columns; other categories leave
                // those fields unset here.
                if (loop == 1)
                {
                    _sb.Length = 0;
                    setData._name_esp = data[loop1][_sb.Append("name_esp").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_fre = data[loop1][_sb.Append("name_fre").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_dea = data[loop1][_sb.Append("name_dea").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_por = data[loop1][_sb.Append("name_por").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_rus = data[loop1][_sb.Append("name_rus").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_jap = data[loop1][_sb.Append("name_jap").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_chn = data[loop1][_sb.Append("name_chn").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_tha = data[loop1][_sb.Append("name_tha").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_ids = data[loop1][_sb.Append("name_ids").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_vit = data[loop1][_sb.Append("name_vit").ToString()].ToString();
                    _sb.Length = 0;
                    setData._name_ita = data[loop1][_sb.Append("name_ita").ToString()].ToString();
                }
                _sb.Length = 0;
                setData._spritename = data[loop1][_sb.Append("picture").ToString()].ToString();
                _sb.Length = 0;
                // Optional column. The lookup reuses the builder text "atk" without clearing it. A
                // missing column stores -1, which Init treats as "no attack stat" and skips when
                // computing level values; hp below follows the same rule.
                if (data[loop1][_sb.Append("atk").ToString()] != null)
                    setData._atk = GameManager.CultureNumeric(data[loop1][_sb.ToString()].ToString());
                else
                    setData._atk = -1f;
                _sb.Length = 0;
                if (data[loop1][_sb.Append("hp").ToString()] != null)
                    setData._hp = GameManager.CultureNumeric(data[loop1][_sb.ToString()].ToString());
                else
                    setData._hp = -1f;
                _sb.Length = 0;
                // A missing atk_type gives ATK_TYPE.NONE, which makes TopRefresh leave the
                // property icon as it was.
                if (data[loop1][_sb.Append("atk_type").ToString()] != null)
                    setData._property = (ATK_TYPE)System.Convert.ToInt32(data[loop1][_sb.ToString()].ToString());
                else
                    setData._property = ATK_TYPE.NONE;
                _sb.Length = 0;
                setData._priceType = (PRICE_TYPE)System.Convert.ToInt32(data[loop1][_sb.Append("kind").ToString()].ToString());
                _sb.Length = 0;
                setData._price = GameManager.CultureNumeric(data[loop1][_sb.Append("price").ToString()].ToString());
                _sb.Length = 0;
                // The value column becomes the unlock wave that IsLock compares against the
                // player's current wave.
                setData._unlockWave = System.Convert.ToInt32(data[loop1][_sb.Append("value").ToString()].ToString());
                _sb.Length = 0;
                setData._viewIndex = System.Convert.ToInt32(data[loop1][_sb.Append("index").ToString()].ToString());
                // -1 marks an unequipped entry. Init sets 0 for the equipped character, weapon or
                // house, and 1 to 5 for equipped soldier slots.
                setData._equipIndex = -1;
                switch (loop)
                {
                    case 0:
                        _characterInfo.Add(setData._id, setData);
                        break;
                    case 1:
                        _weaponInfo.Add(setData._id, setData);
                        break;
                    case 2:
                        _houseInfo.Add(setData._id, setData);
                        break;
                    case 3:
                        _soldierInfo.Add(setData._id, setData);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// List view callback that fills the recycled item at position index. The flag tells UnitItem
    /// whether the character tab is showing.
    /// </summary>
    void OnUpdateItem(int index, GameObject go)
    {
        go.GetComponent<UnitItem>().Init(_currentSelectData[index], _currentSelect == CURRENT_SELECT.CHARACTER);
    }


    int OnGetItemCount()
    {
        return _currentSelectData.Count;
    }

    /// <summary>
    /// Ignores clicks on the mode already shown, so the list is not rebuilt and focus is not lost.
    /// Switching to owned mode focuses the equipped row.
    /// </summary>
    private void OnClickOwnSearch(string param)
    {
        if (_searchKind == SEARCH_KIND.OWNED)
            return;
        _searchKind = SEARCH_KIND.OWNED;
        Init(focusKind: FOCUS_KIND.EQUIPED);
    }

    /// <summary>
    /// Switching to purchase mode focuses the first row.
    /// </summary>
    private void OnClickPurchaseSearch(string param)
    {
        if (_searchKind == SEARCH_KIND.PURCHASE)
            return;
        _searchKind = SEARCH_KIND.PURCHASE;
        Init(focusKind: FOCUS_KIND.TOP);
    }

    public void SetSearchKind(SEARCH_KIND kind)
    {
        _searchKind = kind;
    }    

    /// <summary>
    /// Builds the title as "category mode". Message 57, 58, 59 or 60 is chosen by tab, and 20 or 21
    /// by search mode. The initial values are kept when neither switch matches.
    /// </summary>
    void SetContentsLabel()
    {
        int messageIndex1 = 20;     // 소유
        int messageIndex2 = 57;     // 캐릭터
        switch (_currentSelect)
        {
            case CURRENT_SELECT.CHARACTER:
                {
                    switch (_searchKind)
                    {
                        case SEARCH_KIND.OWNED:
                            messageIndex1 = 20;
                            break;
                        case SEARCH_KIND.PURCHASE:
                            messageIndex1 = 21;
                            break;
                    }
                    messageIndex2 = 57;
                }
                break;
            case CURRENT_SELECT.WEAPON:
                {
                    switch (_searchKind)
                    {
                        case SEARCH_KIND.OWNED:
                            messageIndex1 = 20;
                            break;
                        case SEARCH_KIND.PURCHASE:
                            messageIndex1 = 21;
                            break;
                    }
                    messageIndex2 = 58;
                }
                break;
            case CURRENT_SELECT.HOUSE:
                {
                    switch (_searchKind)
                    {
                        case SEARCH_KIND.OWNED:
                            messageIndex1 = 20;
                            break;
                        case SEARCH_KIND.PURCHASE:
                            messageIndex1 = 21;
                            break;
                    }
                    messageIndex2 = 59;
                }
                break;
            case CURRENT_SELECT.SOLDIER1:
            case CURRENT_SELECT.SOLDIER2:
            case CURRENT_SELECT.SOLDIER3:
            case CURRENT_SELECT.SOLDIER4:
            case CURRENT_SELECT.SOLDIER5:
                {
                    switch (_searchKind)
                    {
                        case SEARCH_KIND.OWNED:
                            messageIndex1 = 20;
                            break;
                        case SEARCH_KIND.PURCHASE:
                            messageIndex1 = 21;
                            break;
                    }
                    messageIndex2 = 60;
                }
                break;
        }
        _sb.Length = 0;
        _sb.AppendFormat("{0} {1}",
            SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(messageIndex2),
            SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(messageIndex1));
        _contentsTitle.text = _sb.ToString();
    }

    /// <summary>
    /// Rebuilds the list for the current tab. focusKind decides how _focus is chosen, and focus
    /// only matters for SELECTED. refreshKind is passed on to TopRefresh. A false listInit skips
    /// Reset and only refreshes the list.
    /// </summary>
    public void Init (FOCUS_KIND focusKind = FOCUS_KIND.TOP, int focus = 0, TOP_INFO_REFRESH_KIND refreshKind = TOP_INFO_REFRESH_KIND.CURRENT, bool listInit = true)
    {
        IDnIDX unitIdnIdx = new IDnIDX();
        int tabIndex = (int)_currentSelect;
        SetContentsLabel();

        // Highlights the current tab. The previous tab is not cleared here; ClickUnit does that
        // before switching.
        _unitPanels[tabIndex].depth = _panelDepth[1];
        _backSpr[tabIndex].color = _backColor[1];
        _backSpr[tabIndex].transform.localScale = _scale[1];
        _shadowSpr[tabIndex].enabled = false;
        _selectSpr[tabIndex].enabled = true;

        _currentSelectData.Clear();

        IDnIDX[] ownUnitIdX = null;
        string levelTableName = string.Empty;

        // Each category supplies its owned (id, idx) pairs, level table name and catalog
        // enumerator. Any tab other than character, weapon or house uses the soldier data.
        switch (_currentSelect)
        {
            case CURRENT_SELECT.CHARACTER:
                    ownUnitIdX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetOwnCharacterIdToArray();
                    _sb.Length = 0;
                    levelTableName = _sb.Append("piglevel").ToString();

               _dataEnumerator = _characterInfo.Values.GetEnumerator();
                break;
            case CURRENT_SELECT.WEAPON:
                    ownUnitIdX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetOwnWeaponIdToArray();
                    _sb.Length = 0;
                    levelTableName = _sb.Append("weaponlevel").ToString();
                    _dataEnumerator = _weaponInfo.Values.GetEnumerator();
                    break;
            case CURRENT_SELECT.HOUSE:
                    ownUnitIdX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetOwnHouseIdToArray();
                    _sb.Length = 0;
                    levelTableName = _sb.Append("houselevel").ToString();
                    _dataEnumerator = _houseInfo.Values.GetEnumerator();
                    break;
            default:
                ownUnitIdX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetOwnSoldierToArray();
                _sb.Length = 0;
                levelTableName = _sb.Append("soldierlevel").ToString();
                _dataEnumerator = _soldierInfo.Values.GetEnumerator();
                break;
        }

        while (_dataEnumerator.MoveNext())
        {
            Unit_Info unitInfo = (Unit_Info)_dataEnumerator.Current;
            switch (_searchKind)
            {
                case SEARCH_KIND.OWNED:
                    // Owned mode adds one row per owned pair whose id matches. An id owned several
                    // times under different idx values therefore gives several rows.
                    for (int loop = 0; loop < ownUnitIdX.Length; loop++)
                    {
                        if (ownUnitIdX[loop]._id == unitInfo._id)
                        {
                            {
                                Unit_Info ownInfo = unitInfo;
                                ownInfo._index = ownUnitIdX[loop]._idx;

                                ownInfo._unitType = _currentSelect;
                                switch (_currentSelect)
                                {
                                    case CURRENT_SELECT.CHARACTER:
                                        // The level comes from an owned-id dictionary keyed by id,
                                        // and a missing key throws KeyNotFoundException. The
                                        // equipped item gets _equipIndex 0 and becomes the target
                                        // for EQUIPED focus.
                                        ownInfo._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownCharacterId[ownInfo._id];
                                        if (ownInfo._id == SingletonMonoBehaviour<GameManager>.Instance._playData._characterId)
                                        {
                                            ownInfo._equipIndex = 0;
                                            ownInfo._isCurrentSelectItem = true;
                                            unitIdnIdx = new IDnIDX(ownInfo._id, ownInfo._index);
                                        }
                                        break;
                                    case CURRENT_SELECT.WEAPON:
                                        ownInfo._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownWeaponId[ownInfo._id];
                                        if (ownInfo._id == SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId)
                                        {
                                            ownInfo._equipIndex = 0;
                                            ownInfo._isCurrentSelectItem = true;
                                            unitIdnIdx = new IDnIDX(ownInfo._id, ownInfo._index);
                                        }
                                        break;
                                    case CURRENT_SELECT.HOUSE:
                                        ownInfo._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownHouseId[ownInfo._id];
                                        if (ownInfo._id == SingletonMonoBehaviour<GameManager>.Instance._playData._houseId)
                                        {
                                            ownInfo._equipIndex = 0;
                                            ownInfo._isCurrentSelectItem = true;
                                            unitIdnIdx = new IDnIDX(ownInfo._id, ownInfo._index);
                                        }
                                        break;
                                    default:
                                        // Soldiers take their level per (id, idx) and find their
                                        // slot by scanning the equipped array. Equipped slot k
                                        // gives _equipIndex k + 1.
                                        ownInfo._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSoldierLevel(ownInfo._id, ownInfo._index);
                                        _soldierIds = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierToArray();
                                        for (int soldierLoop = 0; soldierLoop < _soldierIds.Length; soldierLoop++)
                                        {
                                            if (ownInfo._id == _soldierIds[soldierLoop]._id && ownInfo._index == _soldierIds[soldierLoop]._idx)
                                            {
                                                ownInfo._equipIndex = soldierLoop + 1;
                                                break;
                                            }
                                        }
                                        // Marks the row current when the tab matches its slot. For
                                        // example, slot 0 gives _equipIndex 1, which matches when
                                        // (int)_unitType is 3, the panel index TopRefresh uses for
                                        // SOLDIER1.
                                        if (((int)ownInfo._unitType) == (ownInfo._equipIndex + 2))
                                        {
                                            ownInfo._isCurrentSelectItem = true;
                                            unitIdnIdx = new IDnIDX(ownInfo._id, ownInfo._index);
                                        }
                                        break;
                                }
                                _sb.Length = 0;
                                // Fetches this id's level rows ordered by level. GetAddAttack
                                // reads row level - 1, so row 0 holds level 1.
                                _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from {0} WHERE id = '{1}' orderby level", levelTableName, ownInfo._id).ToString());
                                // Level 10 is the cap. Below it the row also records next-level
                                // stats and an upgrade price. At level 4, for example, atk comes
                                // from row 3, and _upgradeAtk and the price come from row 4.
                                if (ownInfo._level < 10)
                                {
                                    if (ownInfo._atk >= 0f)
                                    {
                                        ownInfo._upgradeAtk = GetAddAttack(_levelData, ownInfo._level + 1);
                                        ownInfo._atk = GetAddAttack(_levelData, ownInfo._level);
                                    }

                                    if (ownInfo._hp >= 0f)
                                    {
                                        ownInfo._upgradeHp = GetAddHp(_levelData, ownInfo._level + 1);
                                        ownInfo._hp = GetAddHp(_levelData, ownInfo._level);
                                    }

                                    _sb.Length = 0;
                                    // Row index _level is the row for level _level + 1, so this
                                    // price is the cost of reaching the next level.
                                    ownInfo._upgradePrice = System.Convert.ToInt32(_levelData[ownInfo._level][_sb.Append("price").ToString()].ToString());
                                    ownInfo._btnType = DECK_BUTTON.UPGRADE;
                                }
                                else
                                {
                                    // At the cap only the current stats are filled, and the button
                                    // shows the max-level state.
                                    if (ownInfo._atk >= 0f)
                                        ownInfo._atk = GetAddAttack(_levelData, ownInfo._level);

                                    if (ownInfo._hp >= 0f)
                                        ownInfo._hp = GetAddHp(_levelData, ownInfo._level);
                                    ownInfo._btnType = DECK_BUTTON.LEVELMAX;
                                }

                                // _listIndex records the insertion position before sorting, so
                                // SELECTED focus can map an old position to the sorted row.
                                ownInfo._listIndex = _currentSelectData.Count;
                                _currentSelectData.Add(ownInfo);
                            }
                        }
                    }
                    break;
                case SEARCH_KIND.PURCHASE:
                    // Purchase mode maps the tab to a level-data kind for CanPurchase; the SOLDIER
                    // default covers every soldier tab. Units that cannot be bought are skipped.
                    LEVEL_DATA_KIND kind = LEVEL_DATA_KIND.SOLDIER;
                    switch (_currentSelect)
                    {
                        case CURRENT_SELECT.CHARACTER:
                            kind = LEVEL_DATA_KIND.PLAYER;
                            break;
                        case CURRENT_SELECT.WEAPON:
                            kind = LEVEL_DATA_KIND.WEAPON;
                            break;
                        case CURRENT_SELECT.HOUSE:
                            kind = LEVEL_DATA_KIND.HOME;
                            break;
                    }
                    if (SingletonMonoBehaviour<GameManager>.Instance._playData.CanPurchase(kind, unitInfo._id) == false)
                        break;
                    {
                        // Shop rows show level-1 stats. The button is LOCK while the unit's unlock
                        // wave is above the current wave, and PRICE otherwise.
                        Unit_Info newInfo = unitInfo;
                        newInfo._level = 1;
                        newInfo._unitType = _currentSelect;
                        _sb.Length = 0;
                        _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from {0} WHERE id = '{1}' orderby level", levelTableName, newInfo._id).ToString());
                        if (newInfo._atk >= 0f)
                            newInfo._atk = GetAddAttack(_levelData, newInfo._level);

                        if (newInfo._hp >= 0f)
                            newInfo._hp = GetAddHp(_levelData, newInfo._level);

                        _sb.Length = 0;
                        newInfo._btnType = IsLock(newInfo._unlockWave) ? DECK_BUTTON.LOCK : DECK_BUTTON.PRICE;

                        newInfo._listIndex = _currentSelectData.Count;
                        _currentSelectData.Add(newInfo);
                    }
                    break;
            }
        }
        _focus = focus;

        // Owned rows sort with UnitCompareGrade and shop rows with UnitCompareIndex, so row
        // positions after this no longer match _listIndex.
        switch (_searchKind)
        {
            case SEARCH_KIND.OWNED:
                _currentSelectData.Sort(new UnitCompareGrade());
                break;
            case SEARCH_KIND.PURCHASE:
                _currentSelectData.Sort(new UnitCompareIndex());
                break;
        }

        // TOP always uses row 0. EQUIPED uses the first row matching both the id and idx captured
        // above. SELECTED treats the focus argument as a _listIndex and converts it to that row's
        // sorted position. When nothing matches, _focus keeps the focus argument.
        switch (focusKind)
        {
            case FOCUS_KIND.TOP:
                _focus = 0;
                break;
            case FOCUS_KIND.EQUIPED:
                {
                    for (int loop = 0; loop < _currentSelectData.Count; loop++)
                    {
                        if (_currentSelectData[loop]._id == unitIdnIdx._id)
                        {
                            if (_currentSelectData[loop]._index == unitIdnIdx._idx)
                            {
                                _focus = loop;
                                break;
                            }
                        }
                    }
                }
                break;
            case FOCUS_KIND.SELECTED:
                for (int loop = 0; loop < _currentSelectData.Count; loop++)
                {
                    if (_currentSelectData[loop]._listIndex == _focus)
                    {
                        _focus = loop;
                        break;
                    }
                }
                break;
        }

        // Reset runs only when listInit is true, but Refresh always runs. SetFocus is skipped on
        // an empty list.
        if (listInit)
            _listView.Reset();
        _listView.Refresh();
        if (_currentSelectData.Count > 0)
            _listView.SetFocus(_focus);

        // Headers are redrawn last, after the list is rebuilt.
        TopRefresh(refreshKind);
    }

    /// <summary>
    /// A unit is locked while its unlock wave is above the current wave: unlockWave 5 with current
    /// wave 4 is locked, and equal values are unlocked.
    /// </summary>
    private bool IsLock(int unlockWave)
    {
        return unlockWave > SingletonMonoBehaviour<GameManager>.Instance._playData._currentWave;
    }

    /// <summary>
    /// Level is 1-based, so it reads row level - 1. Level 0, or a level beyond the row count,
    /// throws ArgumentOutOfRangeException. The text is parsed with GameManager.CultureNumeric.
    /// </summary>
    private float GetAddAttack(List<Hashtable> data, int level)
    {
        _sb.Length = 0;
        return GameManager.CultureNumeric(data[level - 1][_sb.Append("atk").ToString()].ToString());
    }

    private float GetAddHp(List<Hashtable> data, int level)
    {
        _sb.Length = 0;
        return GameManager.CultureNumeric(data[level - 1][_sb.Append("hp").ToString()].ToString());
    }

    /// <summary>
    /// Maps the current tab's panel from the UI camera to the particle camera through viewport
    /// coordinates and flattens z to 0. It then starts the effect coroutine, passing the unit name
    /// on for the message.
    /// </summary>
    public void PurchaseEffect(string name)
    {
		Vector3 ppos = LobbyManager.Instance._uiCamera.WorldToViewportPoint (_unitPanels [(int)_currentSelect].transform.position);
		ppos = LobbyManager.Instance._particleCam.ViewportToWorldPoint (ppos);
        ppos.z = 0f;
        StartCoroutine(PurchaseEffectProc(ppos, name));
    }

    /// <summary>
    /// Waits a frame at a time until the particles stop, then shows message 32 with name filling
    /// {0}. SetCanClick(true) runs only if the coroutine reaches its end.
    /// </summary>
    IEnumerator PurchaseEffectProc(Vector3 position, string name)
    {
        _unitPurchaseEffect.transform.position = position;
        _unitPurchaseEffect.Play();
        while (_unitPurchaseEffect.isPlaying)
        {
            yield return null;
        }
        _sb.Length = 0;
        _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(32), name);
        SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK, null, null, null);
        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(true);
    }

    /// <summary>
    /// Uses the small effect when the upgraded panel is not the current tab. A playing effect is
    /// stopped first, so it restarts at the new position.
    /// </summary>
    public void UpgradeEffect(int panelindex)
    {
        bool smallEffect = (int) _currentSelect != panelindex;

		Vector3 ppos = LobbyManager.Instance._uiCamera.WorldToViewportPoint (_unitPanels [panelindex].transform.position);
		ppos = LobbyManager.Instance._particleCam.ViewportToWorldPoint (ppos);
        ppos.z = 0f;

        ParticleSystem effect = smallEffect ? _unitUpgradeEffectSmall : _unitUpgradeEffect;
        if (effect.isPlaying)
            effect.Stop();
        effect.transform.position = ppos;
        effect.Play();
    }

    /// <summary>
    /// Redraws panel headers. CURRENT redraws only the current tab. SOLDIER_ALL redraws soldier
    /// panels 3-7 from equip slots 0-4. ALL redraws character, weapon, house and then soldiers, in
    /// that order, because the character step sets the bonus factors the others use.
    /// </summary>
    public void TopRefresh(TOP_INFO_REFRESH_KIND kind)
    {
        switch (kind)
        {
            case TOP_INFO_REFRESH_KIND.CURRENT:
                bool bSoldier = false;
                int tabIndex = 0;
                switch (_currentSelect)
                {
                    case CURRENT_SELECT.CHARACTER:
                        {
                            // Character stats are shown as percentages with one decimal; atk 12.5
                            // shows "+12.5%" inside the [505050]…[-] color tag. The same values
                            // are then stored as the bonus factors.
                            Unit_Info info = _characterInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._characterId];
                            _photoSpr[(int)_currentSelect].spriteName = info._spritename;
                            _sb.Length = 0;
                            info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedCharacterLevel(info._id);
                            _levelLb[(int)_currentSelect].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                            // The slider fills by level / 10: level 4 gives 0.4 and level 10 is
                            // full.
                            _levelSlider[(int)_currentSelect].value = info._level / 10f;

                            _sb.Length = 0;
                            _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from piglevel WHERE id = '{0}' orderby level", info._id).ToString());

                            info._atk = GetAddAttack(_levelData, info._level);
                            _sb.Length = 0;
                            _attackLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]+{0:0.0}%[-]", info._atk).ToString();
                            info._hp = GetAddHp(_levelData, info._level);
                            _sb.Length = 0;
                            _hpLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]+{0:0.0}%[-]", info._hp).ToString();

                            _playerAddAtk = info._atk * 0.01f;
                            _playerAddHp = info._hp * 0.01f;
                            break;
                        }
                    case CURRENT_SELECT.WEAPON:
                        {
                            {
                                Unit_Info info = _weaponInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId];
                                _photoSpr[(int)_currentSelect].spriteName = info._spritename;
                                _sb.Length = 0;
                                info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedWeaponLevel(info._id);
                                _levelLb[(int)_currentSelect].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                                _levelSlider[(int)_currentSelect].value = info._level / 10f;

                                _sb.Length = 0;
                                _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from weaponlevel WHERE id = '{0}' orderby level", info._id).ToString());

                                info._atk = GetAddAttack(_levelData, info._level);
                                _sb.Length = 0;
                                // With a character bonus the label shows the base value plus the
                                // bonus rounded up. For example, atk 201 with factor 0.125 gives
                                // 25.125, which is shown as "201+26".
                                if (_playerAddAtk > 0f)
                                    _attackLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._atk, Mathf.CeilToInt(info._atk * _playerAddAtk)).ToString();
                                else
                                    _attackLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._atk).ToString();

                                break;
                            }
                        }
                    case CURRENT_SELECT.HOUSE:
                        {
                            Unit_Info info = _houseInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._houseId];
                            _photoSpr[(int)_currentSelect].spriteName = info._spritename;
                            _sb.Length = 0;
                            info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedHouseLevel(info._id);
                            _levelLb[(int)_currentSelect].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                            _levelSlider[(int)_currentSelect].value = info._level / 10f;

                            _sb.Length = 0;
                            _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from houselevel WHERE id = '{0}' orderby level", info._id).ToString());

                            info._hp = GetAddHp(_levelData, info._level);
                            _sb.Length = 0;
                            if (_playerAddHp > 0f)
                                _hpLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._hp, Mathf.CeilToInt(info._hp * _playerAddHp)).ToString();
                            else
                                _hpLb[(int)_currentSelect].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._hp).ToString();

                            break;
                        }
                    // Soldier tabs map to panels 3 to 7; the equip slot used is tabIndex - 3.
                    case CURRENT_SELECT.SOLDIER1:
                        bSoldier = true;
                        tabIndex = 3;
                        break;
                    case CURRENT_SELECT.SOLDIER2:
                        bSoldier = true;
                        tabIndex = 4;
                        break;
                    case CURRENT_SELECT.SOLDIER3:
                        bSoldier = true;
                        tabIndex = 5;
                        break;
                    case CURRENT_SELECT.SOLDIER4:
                        bSoldier = true;
                        tabIndex = 6;
                        break;
                    case CURRENT_SELECT.SOLDIER5:
                        bSoldier = true;
                        tabIndex = 7;
                        break;
                }
                if (bSoldier)
                {
                    // The equipped array must reach slot tabIndex - 3, and the soldier dictionary
                    // lookup throws KeyNotFoundException for an unknown id.
                    IDnIDX id = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierToArray()[tabIndex - 3];
                    Unit_Info info = _soldierInfo[id._id];
                    info._index = id._idx;
                    _photoSpr[tabIndex].spriteName = info._spritename;
                    _sb.Length = 0;
                    info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSoldierLevel(info._id, info._index);
                    _levelLb[tabIndex].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                    _levelSlider[tabIndex].value = info._level / 10f;

                    _sb.Length = 0;
                    _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from soldierlevel WHERE id = '{0}' orderby level", info._id).ToString());

                    info._atk = GetAddAttack(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddAtk > 0f)
                        _attackLb[tabIndex].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._atk, Mathf.CeilToInt(info._atk * _playerAddAtk)).ToString();
                    else
                        _attackLb[tabIndex].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._atk).ToString();

                    info._hp = GetAddHp(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddHp > 0f)
                        _hpLb[tabIndex].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._hp, Mathf.CeilToInt(info._hp * _playerAddHp)).ToString();
                    else
                        _hpLb[tabIndex].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._hp).ToString();

                    // NONE leaves the icon showing whatever it showed before.
                    switch (info._property)
                    {
                        case ATK_TYPE.NEAR:
                            _propertySpr[tabIndex].spriteName = _propertySprName[0];
                            break;
                        case ATK_TYPE.FAR:
                            _propertySpr[tabIndex].spriteName = _propertySprName[1];
                            break;
                        case ATK_TYPE.NONE:
                            break;
                    }
                }
                break;
            case TOP_INFO_REFRESH_KIND.SOLDIER_ALL:
                // Reads five slots, so the equipped soldier array must have at least five entries.
                IDnIDX[] idX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierToArray();
                for (int i = 0; i < 5; i++)
                {
                    Unit_Info info = _soldierInfo[idX[i]._id];
                    info._index = idX[i]._idx;
                    _photoSpr[i + 3].spriteName = info._spritename;
                    _sb.Length = 0;
                    info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSoldierLevel(info._id, info._index);
                    _levelLb[i + 3].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                    _levelSlider[i + 3].value = info._level / 10f;

                    _sb.Length = 0;
                    _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from soldierlevel WHERE id = '{0}' orderby level", info._id).ToString());

                    info._atk = GetAddAttack(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddAtk > 0f)
                        _attackLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._atk, Mathf.CeilToInt(info._atk * _playerAddAtk)).ToString();
                    else
                        _attackLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._atk).ToString();

                    info._hp = GetAddHp(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddHp > 0f)
                        _hpLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._hp, Mathf.CeilToInt(info._hp * _playerAddHp)).ToString();
                    else
                        _hpLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._hp).ToString();

                    switch (info._property)
                    {
                        case ATK_TYPE.NEAR:
                            _propertySpr[i + 3].spriteName = _propertySprName[0];
                            break;
                        case ATK_TYPE.FAR:
                            _propertySpr[i + 3].spriteName = _propertySprName[1];
                            break;
                        case ATK_TYPE.NONE:
                            break;
                    }
                }
                break;
            case TOP_INFO_REFRESH_KIND.ALL:
                {
                    // The character is redrawn first so that the factors are fresh for the weapon,
                    // house and soldier labels below.
                    Unit_Info info = _characterInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._characterId];
                    _photoSpr[0].spriteName = info._spritename;
                    _sb.Length = 0;
                    info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedCharacterLevel(info._id);
                    _levelLb[0].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                    _levelSlider[0].value = info._level / 10f;

                    _sb.Length = 0;
                    _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from piglevel WHERE id = '{0}' orderby level", info._id).ToString());

                    info._atk = GetAddAttack(_levelData, info._level);
                    _sb.Length = 0;
                    _attackLb[0].text = _sb.AppendFormat("[505050]+{0:0.0}%[-]", info._atk).ToString();
                    info._hp = GetAddHp(_levelData, info._level);
                    _sb.Length = 0;
                    _hpLb[0].text = _sb.AppendFormat("[505050]+{0:0.0}%[-]", info._hp).ToString();

                    _playerAddAtk = info._atk * 0.01f;
                    _playerAddHp = info._hp * 0.01f;

                    info = _weaponInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._weaponId];
                    _photoSpr[1].spriteName = info._spritename;
                    _sb.Length = 0;
                    info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedWeaponLevel(info._id);
                    _levelLb[1].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                    _levelSlider[1].value = info._level / 10f;

                    _sb.Length = 0;
                    _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from weaponlevel WHERE id = '{0}' orderby level", info._id).ToString());

                    info._atk = GetAddAttack(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddAtk > 0f)
                        _attackLb[1].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._atk, Mathf.CeilToInt(info._atk * _playerAddAtk)).ToString();
                    else
                        _attackLb[1].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._atk).ToString();


                    info = _houseInfo[SingletonMonoBehaviour<GameManager>.Instance._playData._houseId];
                    _photoSpr[2].spriteName = info._spritename;
                    _sb.Length = 0;
                    info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSelectedHouseLevel(info._id);
                    _levelLb[2].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                    _levelSlider[2].value = info._level / 10f;

                    _sb.Length = 0;
                    _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from houselevel WHERE id = '{0}' orderby level", info._id).ToString());

                    info._hp = GetAddHp(_levelData, info._level);
                    _sb.Length = 0;
                    if (_playerAddHp > 0f)
                        _hpLb[2].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._hp, Mathf.CeilToInt(info._hp * _playerAddHp)).ToString();
                    else
                        _hpLb[2].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._hp).ToString();

                    idX = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierToArray();
                    for (int i = 0; i < 5; i++)
                    {
                        info = _soldierInfo[idX[i]._id];
                        info._index = idX[i]._idx;
                        _photoSpr[i + 3].spriteName = info._spritename;
                        _sb.Length = 0;
                        info._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSoldierLevel(info._id, info._index);
                        _levelLb[i + 3].text = _sb.AppendFormat("LV.{0}", info._level).ToString();

                        _levelSlider[i + 3].value = info._level / 10f;

                        _sb.Length = 0;
                        _levelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from soldierlevel WHERE id = '{0}' orderby level", info._id).ToString());

                        info._atk = GetAddAttack(_levelData, info._level);
                        _sb.Length = 0;
                        if (_playerAddAtk > 0f)
                            _attackLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._atk, Mathf.CeilToInt(info._atk * _playerAddAtk)).ToString();
                        else
                            _attackLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._atk).ToString();

                        info._hp = GetAddHp(_levelData, info._level);
                        _sb.Length = 0;
                        if (_playerAddHp > 0f)
                            _hpLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-][FF00A8]+{1:#,##0}[-]", info._hp, Mathf.CeilToInt(info._hp * _playerAddHp)).ToString();
                        else
                            _hpLb[i + 3].text = _sb.AppendFormat("[505050]{0:#,##0}[-]", info._hp).ToString();

                        switch (info._property)
                        {
                            case ATK_TYPE.NEAR:
                                _propertySpr[i + 3].spriteName = _propertySprName[0];
                                break;
                            case ATK_TYPE.FAR:
                                _propertySpr[i + 3].spriteName = _propertySprName[1];
                                break;
                            case ATK_TYPE.NONE:
                                break;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// param is the clicked panel index as text, and Convert.ToInt32 throws FormatException on
    /// non-numeric text. Clicking the current tab does nothing. A new tab always opens in owned
    /// mode, focused on the equipped unit.
    /// </summary>
    public void ClickUnit(string param)
    {
        int tabIndex = (int)_currentSelect;
        int clickIndex = System.Convert.ToInt32(param);
        if (tabIndex == clickIndex)
            return;

        _searchKind = SEARCH_KIND.OWNED;
        // Restores the idle look on the old tab before the selection moves.
        _unitPanels[tabIndex].depth = _panelDepth[0];
        _backSpr[tabIndex].color = _backColor[0];
        _backSpr[tabIndex].transform.localScale = _scale[0];
        _shadowSpr[tabIndex].enabled = true;
        _selectSpr[tabIndex].enabled = false;


        _currentSelect = (CURRENT_SELECT)clickIndex;

        Init(focusKind: FOCUS_KIND.EQUIPED);
    }
    
    /// <summary>
    /// Shows the popup and builds the list for the current tab; Init also redraws that tab's
    /// header. The ALL redraw then refreshes every header, starting with the character so the bonus
    /// factors are current.
    /// </summary>
    public void Open()
    {
        _popup.SetActive(true);
        Init(focusKind: FOCUS_KIND.EQUIPED);
        TopRefresh(TOP_INFO_REFRESH_KIND.ALL);
    } 
    
    /// <summary>
    /// Returns true at the first unit in any category that is neither owned nor locked, checking
    /// character, weapon, house and soldier in that order. It returns false when none is found.
    /// </summary>
    public bool CheckNew()
    {
        var ie = _characterInfo.Values.GetEnumerator();
        while (ie.MoveNext())
        {
            Unit_Info info = ie.Current;
            if ( SingletonMonoBehaviour<GameManager>.Instance._playData.IsOwnCharacter(info._id))
                continue;
            else if (IsLock(info._unlockWave))
                continue;
            return true;
        }

        ie = _weaponInfo.Values.GetEnumerator();
        while (ie.MoveNext())
        {
            Unit_Info info = ie.Current;
            if (SingletonMonoBehaviour<GameManager>.Instance._playData.IsOwnWeapon(info._id))
                continue;
            else if (IsLock(info._unlockWave))
                continue;
            return true;
        }

        ie = _houseInfo.Values.GetEnumerator();
        while (ie.MoveNext())
        {
            Unit_Info info = ie.Current;
            if (SingletonMonoBehaviour<GameManager>.Instance._playData.IsOwnHouse(info._id))
                continue;
            else if (IsLock(info._unlockWave))
                continue;
            return true;
        }

        ie = _soldierInfo.Values.GetEnumerator();
        while (ie.MoveNext())
        {
            Unit_Info info = ie.Current;
            // Soldier ownership is checked with "id,slot" keys for slots 0 to 4. Any combination
            // that is unowned and unlocked returns true.
            for(int loop = 0; loop < 5; loop++)
            {
                _sb.Length = 0;
                if (SingletonMonoBehaviour<GameManager>.Instance._playData.IsOwnSoldier(_sb.AppendFormat("{0},{1}", info._id, loop).ToString()))
                    continue;
                else if (IsLock(info._unlockWave))
                    continue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Acts only while the popup is visible: it asks LobbyManager to re-check new units and then
    /// hides the popup. A repeated Close does nothing.
    /// </summary>
    public void Close()
    {
        if (_popup.activeSelf)
        {
            SingletonMonoBehaviour<LobbyManager>.Instance.CheckUnitNew();
            _popup.SetActive(false);
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
