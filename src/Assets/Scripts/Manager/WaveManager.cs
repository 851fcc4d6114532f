/*
 * Loads the spawn table for the current wave, counts how many wolves it holds in total and per
 * section, then hands its rows out one at a time as WAVE_INFO. Init must run first each wave,
 * since it fills _waveData and the counters that the other public methods read and change.
 * SetCurrentWolfCount and AddWolfCount move the wave's remaining total and refresh IngameUIManager
 * with it. The per-section list is changed separately, by MinusWolfPerSection and AddWolfCount, so
 * a caller can tell when one section has no wolves left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveManager : SingletonMonoBehaviour<WaveManager>
{
    private List<Hashtable> _waveData;
    private int _waveDataCount = 0;
    private int _remainWaveDataCount = 0;
    private uint _currentWaveWholeWolfCount = 0;
    private uint _currentWaveRemainWolfCount = 0;
    /// <summary>
    /// Highest section number seen in the table; sections are 1-based.
    /// </summary>
    public uint _wholeSection { get; private set; }
    /// <summary>
    /// Wolves still counted in each section, stored at index section − 1.
    /// </summary>
    public List<uint> _wolfCountPerSection { get; private set; }

    private string _wolfName;

    #region DB_column_name
    private const string TIME = "time";
    private const string LINE1 = "line1";
    private const string LINE2 = "line2";
    private const string LINE3 = "line3";
    private const string LINE4 = "line4";
    private const string LINE5 = "line5";
    private const string RANDOM = "random";
    private const string WINDDIRECTION = "winddirection";
    private const string WINDPOWER = "windpower";
    private const string SECTION = "section";
    private const string APPEARCOUNT = "appearcount";
    #endregion

    private Hashtable _tempHash = null;
    protected override void Awake()
    {
        base.Awake();
        _wolfCountPerSection = new List<uint>();
    }
    public void Init()
    {
        _currentWaveWholeWolfCount = 0;
        _wholeSection = 0;
        int tempSection = 0;
        uint tempWaveWolfCount = 0;
        bool isNewSection = false;
        _wolfCountPerSection.Clear();
        // Waves past 101 reuse the wave_101 table, e.g. wave 150 reads wave_101.
        int currentWave = Mathf.Min(StageManager.Instance._currentWave, 101);
        _waveData = GameData.Instance.GetGameData("select * from wave_" + currentWave.ToString());
        // With no table this returns with the section list empty and the UI untouched, and
        // _remainWaveDataCount keeps its previous value.
        if(_waveData == null)    return;

        // Both start at the row count, and GetWaveData picks its next row from their difference.
        _remainWaveDataCount = _waveDataCount = _waveData.Count;

        for (int i = 0; i < _waveDataCount; ++i)
        {
            isNewSection = false;
            tempWaveWolfCount = 0;
            // Rows are read in table order and are expected to list sections ascending from 1, so
            // a section seen for the first time is appended at index section − 1 and later rows of
            // that section add to it there.
            tempSection = System.Convert.ToInt32(_waveData[i][SECTION].ToString());
            if (tempSection > _wholeSection)
            {
                _wholeSection = (uint)tempSection;
                isNewSection = true;
            }
            // A lane counts as one wolf when its cell is non-null and its text non-empty; e.g.
            // lanes "a", null, "", "b", null give 2.
            if (_waveData[i][LINE1] != null)
            {
                _wolfName = _waveData[i][LINE1].ToString();
                if (!string.IsNullOrEmpty(_wolfName))  ++tempWaveWolfCount;
            }
            if (_waveData[i][LINE2] != null)
            {
                _wolfName = _waveData[i][LINE2].ToString();
                if (!string.IsNullOrEmpty(_wolfName))  ++tempWaveWolfCount;
            }
            if (_waveData[i][LINE3] != null)
            {
                _wolfName = _waveData[i][LINE3].ToString();
                if (!string.IsNullOrEmpty(_wolfName))  ++tempWaveWolfCount;
            }
            if (_waveData[i][LINE4] != null)
            {
                _wolfName = _waveData[i][LINE4].ToString();
                if (!string.IsNullOrEmpty(_wolfName))  ++tempWaveWolfCount;
            }
            if (_waveData[i][LINE5] != null)
            {
                _wolfName = _waveData[i][LINE5].ToString();
                if (!string.IsNullOrEmpty(_wolfName))  ++tempWaveWolfCount;
            }

            // Example: rows with sections 1, 1, 2 holding 3, 2 and 4 wolves give a total of 9,
            // _wholeSection 2 and per-section counts [5, 4].
            _currentWaveWholeWolfCount += tempWaveWolfCount;
            if(isNewSection)
            {
                _wolfCountPerSection.Add(tempWaveWolfCount);
            }
            else
            {
                _wolfCountPerSection[tempSection - 1] += tempWaveWolfCount;
            }
        }
        _currentWaveRemainWolfCount = _currentWaveWholeWolfCount;
        IngameUIManager.Instance.SetRemainWolf(_currentWaveRemainWolfCount);
    }
    /// <summary>
    /// Takes a 1-based section, lowers its count by one and returns true only when that makes it
    /// zero; a section beyond the list returns false and changes nothing.
    /// </summary>
    public bool MinusWolfPerSection(int section)
    {
        --section;
        if(_wolfCountPerSection.Count > section)
        {
            _wolfCountPerSection[section]--;
            return _wolfCountPerSection[section] == 0 ? true : false;
        }
        return false;
    }
    /// <summary>
    /// Counts one wolf off the wave's remaining total, refreshes the UI and returns true when none
    /// remain.
    /// </summary>
    public bool SetCurrentWolfCount()
    {
        --_currentWaveRemainWolfCount;
        IngameUIManager.Instance.SetRemainWolf(_currentWaveRemainWolfCount);
        if (_currentWaveRemainWolfCount == 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Puts one wolf back into the 1-based section and the remaining total, then refreshes the UI;
    /// the section must already be in the list.
    /// </summary>
    public void AddWolfCount(int section)
    {
        --section;

        _wolfCountPerSection[section]++;
        ++_currentWaveRemainWolfCount;
        IngameUIManager.Instance.SetRemainWolf(_currentWaveRemainWolfCount);
    }
    /// <summary>
    /// Returns the rows in table order, one per call, and null once all have been handed out.
    /// </summary>
    public WAVE_INFO? GetWaveData()
    {
        if (_remainWaveDataCount > 0)
        {
            // Post-decrement: with 3 rows, successive calls read indices 0, 1, 2 while the
            // remainder drops 3→2→1→0.
            int tempIndex = _waveDataCount - _remainWaveDataCount--;
            _tempHash = _waveData[tempIndex];

            WAVE_INFO waveInfo = new WAVE_INFO();
            waveInfo._time = System.Convert.ToSingle(_tempHash[TIME].ToString());
            if (_tempHash[LINE1] != null && string.IsNullOrEmpty(_tempHash[LINE1].ToString()) == false) waveInfo._line1 = _tempHash[LINE1].ToString();
            if (_tempHash[LINE2] != null && string.IsNullOrEmpty(_tempHash[LINE2].ToString()) == false) waveInfo._line2 = _tempHash[LINE2].ToString();
            if (_tempHash[LINE3] != null && string.IsNullOrEmpty(_tempHash[LINE3].ToString()) == false) waveInfo._line3 = _tempHash[LINE3].ToString();
            if (_tempHash[LINE4] != null && string.IsNullOrEmpty(_tempHash[LINE4].ToString()) == false) waveInfo._line4 = _tempHash[LINE4].ToString();
            if (_tempHash[LINE5] != null && string.IsNullOrEmpty(_tempHash[LINE5].ToString()) == false) waveInfo._line5 = _tempHash[LINE5].ToString();
            // The random flag is set only when the cell reads exactly "1"; lanes with empty cells
            // keep the struct's default.
            if (_tempHash[RANDOM] != null && string.IsNullOrEmpty(_tempHash[RANDOM].ToString()) == false && _tempHash[RANDOM].ToString().Equals("1")) waveInfo._isRandomLine = true;
            waveInfo._section = System.Convert.ToUInt32(_tempHash[SECTION].ToString());

            return waveInfo;
        }
        return null;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
