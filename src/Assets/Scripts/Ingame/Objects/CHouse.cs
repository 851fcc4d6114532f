/*
 * The player's house during a stage. Awake caches its components, finds five burn particle
 * children, and loads the house name, id, level and hp from the game-data tables using the house
 * id in play data. HouseAni is the hit reaction. It restarts a short coroutine that plays the
 * HomePos animation and a hit sound and flashes the material white for 5 to 9 frames, then sets
 * the burn particles from the given percent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CHouse : MonoBehaviour
{
    #region 변수
    public Transform _transform { get; private set; }
    public GameObject _gameobject { get; private set; }
    private Animation _animation;
    private AudioSource _audioSource;

    public Renderer _renderer;
    private Material _material;

    /// <summary>
    /// One sixth. Each of the five burn particles covers a band of one sixth of the percent range.
    /// </summary>
    private const float _dmgSectionBase = 0.1666666f;
    private HOUSE_PROPERTY _property;

    private IEnumerator _houseAniProc;
    private System.Text.StringBuilder _sb = new System.Text.StringBuilder();
    private ParticleSystem[] _damageParticles;


    public HOUSE_PROPERTY GetProperty
    {
        get { return _property; }
    }
    #endregion

    #region 유니티 프로세스
    void Awake()
    {
        _gameobject = gameObject;
        _transform = _gameobject.transform;
        _audioSource = _transform.GetComponent<AudioSource>();
        _sb.Length = 0;
        // The animation is taken from the HomePos object found by scene path, not from the house
        // object itself.
        _animation = GameObject.Find(_sb.Append("ObjectPosition/PigBase/HomePos").ToString()).GetComponent<Animation>();
        _material = _renderer.material;

        _damageParticles = new ParticleSystem[5];
        for (int i = 0; i < _damageParticles.Length; i++)
        {
            _sb.Length = 0;
            // Children are named burn/1 to burn/5, so index i finds burn/(i+1).
            _damageParticles[i] = _transform.FindChild(_sb.AppendFormat("burn/{0}", i + 1).ToString()).GetComponent<ParticleSystem>();
        }

        _sb.Length = 0;
        // Single quotes in the id are doubled before it is placed in the query text.
        List<Hashtable> houseData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from house where id = '{0}'", SingletonMonoBehaviour<GameManager>.Instance._playData._houseId.ToString().Replace("'", "''")).ToString());
        // If no row matches, _property stays unset.
        if (houseData.Count > 0)
        {
            _property = new HOUSE_PROPERTY();
            _sb.Length = 0;
            _property._name = houseData[0][_sb.Append("name").ToString()].ToString();
            _sb.Length = 0;
            _property._id = System.Convert.ToInt32(houseData[0][_sb.Append("id").ToString()].ToString());
            // The house level comes from play data's _ownHouseId, indexed by the house id.
            _property._level = SingletonMonoBehaviour<GameManager>.Instance._playData._ownHouseId[_property._id];
            _sb.Length = 0;
            List<Hashtable> detailData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from houselevel WHERE id = {0} orderby level", _property._id).ToString());
            _sb.Length = 0;
            // Level rows are read at level - 1, so level 1 uses the first row returned. hp is
            // parsed with GameManager.CultureNumeric.
            _property._hp = GameManager.CultureNumeric(detailData[_property._level - 1][_sb.Append("hp").ToString()].ToString());
        }
    }
    #endregion

    /// <summary>
    /// Any running flash is stopped first so two flashes never overlap. The last one started is the
    /// one that sets the colour back to black.
    /// </summary>
    public void HouseAni(float percent)
    {
        if (_houseAniProc != null)
        {
            StopCoroutine(_houseAniProc);
        }
        _houseAniProc = HouseAniProc();
        StartCoroutine(_houseAniProc);

        DamageParticleOn(percent);
    }

    /// <summary>
    /// Particle i stops when (i+1)/6 is below percent and plays otherwise. For percent 0.5,
    /// particles 0 and 1 stop and particles 2 to 4 play; 0.5 is not below 0.5, so particle 2 keeps
    /// playing. Above 5/6, every particle stops, and at 0 all five play.
    /// </summary>
    public void DamageParticleOn(float percent)
    {
        for (int i = 0; i < _damageParticles.Length; i++)
        {
            if (_dmgSectionBase * (i + 1) < percent)
            {
                if (_damageParticles[i].isPlaying)
                {
                    _damageParticles[i].Stop();
                }
            }
            else
            {
                if (!_damageParticles[i].isPlaying)
                {
                    _damageParticles[i].Play();
                }
            }
        }
    }

    private IEnumerator HouseAniProc()
    {
        _animation.Play();
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.WEAPON_HSHOT);

        int count = 0;
        // The integer Random.Range excludes its upper bound, so the flash lasts 5 to 9 frames.
        int desc = UnityEngine.Random.Range(5, 10);

        // The colour property id is taken from StageManager. The material goes white for the flash
        // and back to black at the end.
        _material.SetColor(SingletonMonoBehaviour<StageManager>.Instance._wolfWhitColor, Color.white);
        while (count < desc)
        {
            count++;
            yield return null;
        }
        _material.SetColor(SingletonMonoBehaviour<StageManager>.Instance._wolfWhitColor, Color.black);
    }

    public void PlayHouseDestroySound()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.HOME_DESTROY);
    }
}
