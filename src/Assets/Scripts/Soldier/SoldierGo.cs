using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

//병사가 이동하는 것(스킬).
public class SoldierGo : MonoBehaviour {

	//사용중인가?
	public bool _isUsing{get; private set;}

	//스킬 종료 이벤트.
	private event EndEvent _endEvent;


	/// <summary>
	/// Number of soldiers this skill spawned that are still alive; SoldierGoDeath counts it down.
	/// </summary>
	int _changeCount;			//변경된 수 카운팅.

	AudioSource _audioSource;
	StringBuilder _sb = new StringBuilder();

	//컨스트럭터.
	void Awake () {
		_audioSource = transform.GetComponent<AudioSource>();

		// Subscribed here and removed in OnDestroy. SkillManager must already exist when this
		// Awake runs.
		_endEvent += SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
    }

	//초기화.
	public void Init()
	{
		//나팔소리.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, SingletonMonoBehaviour<SkillManager>.Instance._audioSource, AUDIOCLIP.SKILL_BRAVEHORN1);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneshot(AUDIOMIXERGROUP.EFFECT_MASTER, _audioSource, AUDIOCLIP.SKILL_BRAVEHORN2);

		_isUsing = true;
		// Skill slots are 5 to 9. Slot a uses equipped-soldier index a - 5 (0 to 4) and the spawn
		// point with the same index.
		for(int a = 5;a < 10;++a){
			//소환되어 있지 않으면 새로 소환 시도.
			if(null == SingletonMonoBehaviour<StageManager>.Instance._soldiers[a]){
				//새 병사.
				CSoldier soldier = NewSoldier((uint)(a - 5));

				//공격 명령.
				soldier.GoAttack();

				//새 병사 적용.
				SingletonMonoBehaviour<StageManager>.Instance.SetSoldierGo(soldier, a);
				//변경 횟수 증가.
				_changeCount++;
			}
		}
	}

	//새 병사 스탯 출력.
	CSoldier NewSoldier(uint index)
	{
		// Builds the stats from the soldier row and the level row, then takes a soldier from the
		// matching pool.
		List<Hashtable> list = null;										//병사 전용 테이블 변수.
		List<Hashtable> listLevelData = null;								//병사 레벨 데이터 표.
		CSoldier soldier = null;											//병사 오브젝트.

		//인덱스로 현재 장비 중인 병사 받아오기.
		IDnIDX equipSoldier = SingletonMonoBehaviour<GameManager>.Instance._playData.GetEquipSoldierIndex ((int)index);

		//쿼리 검색.
		_sb.Length = 0;
		// _sb is shared, so its Length is reset before each query or key is built.
		list = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from soldier where id = {0}", equipSoldier._id).ToString());

		//병사 속성 생성.
		SOLDIER_PROPERTY data;
		data = new SOLDIER_PROPERTY();

		//풀링 변수 초기화.
		POOL_NAME poolName = POOL_NAME.SOLDIER01;

		if(list.Count > 0){
			//ID
			_sb.Length = 0;
			data._id = System.Convert.ToInt32(list[0][_sb.Append("id").ToString()].ToString());				//Key값.
			//레벨.
			data._level = SingletonMonoBehaviour<GameManager>.Instance._playData.GetSoldierLevel(equipSoldier._id, equipSoldier._idx);

			//쿼리 언어를 만들기 위한 처리 과정.
			_sb.Length = 0;
			// Levels are ordered, so row level - 1 holds that level's stats; this assumes levels
			// start at 1 and have no gaps.
			listLevelData = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from soldierlevel WHERE id = '{0}' orderby level", data._id).ToString());

			//이름.
			_sb.Length = 0;
			data._name = list[0][_sb.Append("name").ToString()].ToString();
			//공격력 타입.
			_sb.Length = 0;
			data._atkType = (ATK_TYPE)System.Convert.ToInt32(list[0][_sb.Append("atk_type").ToString()].ToString());
			//공격력.
			_sb.Length = 0;
			data._atk = GameManager.CultureNumeric(listLevelData[data._level - 1][_sb.Append("atk").ToString()].ToString());
			// The player's bonus is added on top, e.g. 100 + 100 × 0.2 = 120. The same applies to
			// hp below.
			data._atk += data._atk * SingletonMonoBehaviour<StageManager>.Instance._player.GetPlayerProperty._addAtkPercent;
			//공격 딜레이.
			_sb.Length = 0;
			data._delay = GameManager.CultureNumeric(list[0][_sb.Append("delay").ToString()].ToString());
			//사정거리.
			_sb.Length = 0;
			data._range = GameManager.CultureNumeric(list[0][_sb.Append("range").ToString()].ToString());
			//체력.
			_sb.Length = 0;
			data._hp = GameManager.CultureNumeric(listLevelData[data._level - 1][_sb.Append("hp").ToString()].ToString());
			data._hp += data._hp * SingletonMonoBehaviour<StageManager>.Instance._player.GetPlayerProperty._addHpPercent;
			//스피드.
			_sb.Length = 0;
			// The table stores speed ×100, e.g. 150 becomes 1.5.
			data._speed = GameManager.CultureNumeric(list[0][_sb.Append("speed").ToString()].ToString()) * 0.01f;

			//풀링 정해주기.
			switch(equipSoldier._id){
			// Ids 1 to 6 select their own pool; any other id keeps SOLDIER01.
			case 1:
				poolName = POOL_NAME.SOLDIER01;
				break;
			case 2:
				poolName = POOL_NAME.SOLDIER02;
				break;
			case 3:
				poolName = POOL_NAME.SOLDIER03;
				break;
			case 4:
				poolName = POOL_NAME.SOLDIER04;
				break;
			case 5:
				poolName = POOL_NAME.SOLDIER05;
				break;
			case 6:
				poolName = POOL_NAME.SOLDIER06;
				break;
			}

			//풀에서 병사을 가져옴.
			soldier = (CSoldier)SingletonMonoBehaviour<ObjectPool>.Instance.GetObject(poolName);
			//속성 값 적용.
			soldier._transform.position = SingletonMonoBehaviour<StageManager>.Instance._newPigStartPos[index];
			soldier._transform.localRotation = Quaternion.identity;
			soldier.InitSoldier(data, index, true);
			soldier._gameobject.layer = SingletonMonoBehaviour<LayerManager>.Instance._liveLayer;
		}

		// Returns null when no soldier row matches the equipped id.
		return soldier;
	}

	//소속 병사가 스킬을 사용하여 사망함.
	public void SoldierGoDeath(uint index)
	{
		//기존 병사 참조를 없앰.
		SingletonMonoBehaviour<StageManager>.Instance.SetSoldierGo (null, (int)index + 5);
		--_changeCount;
		// The skill ends and notifies SkillManager only when the last soldier it spawned has died.
		if (_changeCount == 0) {
			_isUsing = false;
			_endEvent(SKILL_TYPE.SOLDIER_GO);
		}
	}

	//스킬 종료 이벤트 등록 해제.
	void OnDestroy()
    {
		_endEvent -= SingletonMonoBehaviour<SkillManager>.Instance.EndEvent;
	}
}
