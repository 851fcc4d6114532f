/*
 * Loads comma-separated text tables from Resources into an in-memory store keyed by table name,
 * and answers a small SQL-like query language over them. Awake must run first, because it creates
 * the store and fills the operator and keyword maps that GetGameData relies on. InitGamedata then
 * loads each table through Read_GameData, which gets its rows and fields from Read_TextAsset.
 * GetGameData splits a query into clauses, filters one table's rows with where conditions, applies
 * a limit and projects the chosen columns. Each row is a Hashtable from column name to string
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

public class GameData : SingletonMonoBehaviour<GameData> {
    //------------------------------------------
    //        인스턴스 및 초기화
    //------------------------------------------
	public enum ENUM_OPERATORS {
		eEqual,
		eNotEqual,
		eLess,
		eGreater,
		eLessThan,
		eGreaterThan,
	};
	/// <summary>
	/// Maps each table name to a List&lt;Hashtable&gt; of rows. Loading a table again replaces its
	/// previous rows.
	/// </summary>
	public Hashtable hashItemListData { get; private set;}
	
	/// <summary>
	/// Comparison operators for where clauses. They are matched exactly as typed; unlike keywords,
	/// they are not lowercased.
	/// </summary>
	private Dictionary<string,ENUM_OPERATORS> hashOperators = new Dictionary<string,ENUM_OPERATORS>();

	public enum ENUM_QUERY_KEYWORDS {
		eSelect,
		eFrom,
		eWhere,
		eOrderBy,
		eLimit,
	};
	/// <summary>
	/// Query keywords, stored in lowercase because GetGameData lowercases each token before looking
	/// it up.
	/// </summary>
	private Dictionary<string,ENUM_QUERY_KEYWORDS> hashQueryKeywords = new Dictionary<string,ENUM_QUERY_KEYWORDS>();

	protected override void Awake() {
		base.Awake();
		if ( hashItemListData == null ) hashItemListData = new Hashtable();
		hashOperators.Add("=",ENUM_OPERATORS.eEqual);
		hashOperators.Add("!=",ENUM_OPERATORS.eNotEqual);
		hashOperators.Add("<",ENUM_OPERATORS.eLess);
		hashOperators.Add(">",ENUM_OPERATORS.eGreater);
		hashOperators.Add("<=",ENUM_OPERATORS.eLessThan);
		hashOperators.Add(">=",ENUM_OPERATORS.eGreaterThan);

		hashQueryKeywords.Add("select",ENUM_QUERY_KEYWORDS.eSelect);
		hashQueryKeywords.Add("from",ENUM_QUERY_KEYWORDS.eFrom);
		hashQueryKeywords.Add("where",ENUM_QUERY_KEYWORDS.eWhere);
		hashQueryKeywords.Add("orderby",ENUM_QUERY_KEYWORDS.eOrderBy);
		hashQueryKeywords.Add("limit",ENUM_QUERY_KEYWORDS.eLimit);
	}
	public void InitGamedata() {
		Read_GameData("system");
		Read_GameData("message");

		Read_GameData("weapon");
		Read_GameData("wolf");
		Read_GameData("pig");
		Read_GameData("soldier");
		Read_GameData("comboskill");
		Read_GameData("fielditem");
		Read_GameData("vihicle");
		Read_GameData("house");
		Read_GameData("instant");
		Read_GameData("piglevel");
		Read_GameData("soldierlevel");
		Read_GameData("weaponlevel");
		Read_GameData("houselevel");
		Read_GameData("bosspattern");
		Read_GameData("store");
		Read_GameData("package");
		Read_GameData("noads");
		Read_GameData("quest");
		Read_GameData("loading");
		// The wave tables depend on the system table already being loaded, since their count comes
		// from the value column of its wavecount row. For example, a value of 3 loads wave_1,
		// wave_2 and wave_3, and wave_101 is then loaded separately.
		int maxWave = Convert.ToInt32(GetGameData("select * from system where name = wavecount")[0]["value"].ToString());
		for (int i=0; i<maxWave; ++i) Read_GameData(string.Format("wave_{0}",i+1));
		Read_GameData("wave_101");

	}

	/// <summary>
	/// 지정된 테이블의 콤마(csv)로 분리된 텍스트 데이터를 파싱하여 hashItemListData에 추가함.
	/// </summary>
	/// <param name="strTableName">Table name.</param>
	private void Read_GameData(string strTableName) {
		List<List<string>> allData = Read_TextAsset("GameDataText/" + strTableName);
		// A missing or empty resource leaves the table unregistered, so a later query against it
		// finds no list.
		if ( allData.Count < 1 ) return;
		// The first row is the header, and its fields become the column keys for every following
		// row.
		List<string> attribute = new List<string>(allData[0]);
		List<Hashtable> gameData = new List<Hashtable>();

		// UseIndex is never set to true here, so rows are always keyed by header name.
		bool UseIndex = false;
		int IdxBuffer = 0;
		try {
			for(int i=1; i<allData.Count; ++i) {
				Hashtable itemData  = new Hashtable();
				System.Collections.Generic.List<string> cardAttribute = allData[i];
				if ( UseIndex ) {
					for(int j=0; j<attribute.Count;++j) {
						itemData.Add(IdxBuffer++,cardAttribute[j]);
					}
				}
				else {
					for(int j=0; j<attribute.Count;++j) {
						IdxBuffer = j;
						// Fields beyond the header count are ignored. A row with fewer fields than
						// the header, or a duplicate header name, throws here. The empty catch
						// below then stops loading, so rows read before that point are kept and
						// later ones are dropped.
						itemData.Add(attribute[j],cardAttribute[j]);
					}
				}
				gameData.Add(itemData);
				cardAttribute.Clear();
			}
		} catch ( System.Exception ) {
		}
		allData.Clear();
		if ( !hashItemListData.ContainsKey(strTableName) ) {
			hashItemListData.Add(strTableName,gameData);
		}
		else {
			hashItemListData[strTableName] = gameData;
		}
	}
	private List<List<string>> Read_TextAsset(string strResName) {
		TextAsset txt = Resources.Load(strResName,typeof(TextAsset)) as TextAsset;
		if ( txt == null ) {
			return new List<List<string>>();
		}
		string text = txt.ToString();
		List<List<string>> resData = new List<List<string>>();
		// Rows are separated by carriage returns, and any line-feed characters are stripped from
		// each row.
		string [] carddata = text.Split('\r');
		for(int i=0;i<carddata.Length;++i) {
			string strCardData = carddata[i].Replace("\n",string.Empty).Trim();
			if( string.IsNullOrEmpty(strCardData) ) continue;
			string [] cardProperty = strCardData.Split(',');
			if ( cardProperty.Length < 1 ) continue;
			List<string> resAttribute = new List<string>();
			for(int j=0; j<cardProperty.Length; j++ ) {
				string fieldData = cardProperty[j].Replace("\n",string.Empty).Trim();
				// Because the comma separates fields, '@' stands for a literal comma inside a
				// field, so "a@b" is stored as "a,b".
				fieldData = fieldData.Replace("@",",");
				resAttribute.Add(fieldData);
			}
			if ( resAttribute.Count < 1 ) continue;
			resData.Add(resAttribute);
		}
		return resData;
	}
	/// <summary>
	/// query를 파싱해서 Hashtable로 만들어 주는 매서드
	/// </summary>
	/// <returns>Hasht 테이블</returns>
	/// <param name="strQuery">Str query.</param>
	public List<Hashtable> GetGameData(string strQuery) {

		List<Hashtable> queryData = new List<Hashtable>();

		if (hashItemListData == null) return queryData;

		string[] queryBuffer = strQuery.Split(' ');


		string strFromTable=string.Empty, strSelectProp=string.Empty, strWhereProp=string.Empty, strOrderBy=string.Empty, strLimit=string.Empty;

		bool bSelect = false,bFrom = false,bWhere = false, bOrderBy = false, bLimit = false;
		#region GameData Query Parse
		for ( int i = 0; i < queryBuffer.Length; ++i ) {
			try {
				// A token that is not a keyword makes the dictionary indexer throw. The empty
				// catch swallows this, and the token falls through to be appended to the active
				// clause below.
				switch ( hashQueryKeywords[queryBuffer[i].ToLower()] ) {
					case ENUM_QUERY_KEYWORDS.eSelect : 
						bSelect = true;
						continue;
					case ENUM_QUERY_KEYWORDS.eFrom : 
						bFrom = true;
						continue;
					case ENUM_QUERY_KEYWORDS.eWhere : 
						bWhere = true;
						continue;
					case ENUM_QUERY_KEYWORDS.eOrderBy : 
						bOrderBy = true;
						continue;
					case ENUM_QUERY_KEYWORDS.eLimit : 
						bLimit = true;
						continue;

				}
			} catch ( Exception ) {
			}
			// Keyword flags are never reset, so the latest clause in the order limit, orderby,
			// where, from, select takes each token. Where tokens are joined with '/', and select
			// tokens are joined with no separator, so "a, b" becomes "a,b".
			if ( bLimit ) 
				strLimit += queryBuffer[i];
			else if ( bOrderBy )
				strOrderBy = strOrderBy+queryBuffer[i]+"/";
			else if ( bWhere )
				strWhereProp = strWhereProp+queryBuffer[i]+"/";
			else if ( bFrom )
				strFromTable = queryBuffer[i];
			else if ( bSelect )
				strSelectProp += queryBuffer[i];
		}
		#endregion GameData Query Parse
		List<Hashtable> srcData = hashItemListData[strFromTable] as List<Hashtable>;
		List<Hashtable> result= new List<Hashtable>();
		if ( string.IsNullOrEmpty(strWhereProp)) 
			result = srcData;
		else {
			// For example, "name = wavecount" becomes ["name","=","wavecount",""]. Each condition
			// sits at index i-1 (column), i (operator) and i+1 (value), and the step of 4 skips
			// the connector at i+2.
			string [] wheres = strWhereProp.Split('/');
			for ( int i = 0; i < wheres.Length; ++i )  wheres[i] = wheres[i].Replace("'",string.Empty).Trim();
			for ( int i = 1; i < wheres.Length; i += 4 ) {
				// Because of i-2 > 0, the first condition never takes this branch. A condition
				// preceded by the exact, case-sensitive word AND narrows the current result
				// instead of scanning the whole table.
				if ( i-2 > 0 && wheres[i-2].Equals("AND") ) {
					List<Hashtable> temp = new List<Hashtable>();
					switch ( hashOperators[wheres[i]] ) {
						case ENUM_OPERATORS.eEqual :
							foreach( Hashtable hTemp in result ) {
								if ( (hTemp[wheres[i-1]] as string) == wheres[i+1] )
									temp.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eNotEqual :
							foreach( Hashtable hTemp in result ) {
								if ( (hTemp[wheres[i-1]] as string) != wheres[i+1] ) 
									temp.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eLess :
							foreach( Hashtable hTemp in result ) {
								// Ordering operators parse both sides with float.Parse.
								// Non-numeric text throws out of this method, since nothing here
								// catches it.
								if ( float.Parse(hTemp[wheres[i-1]] as string) < float.Parse(wheres[i+1]) ) 
									temp.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eGreater :
							foreach( Hashtable hTemp in result ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) > float.Parse(wheres[i+1]) )
									temp.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eLessThan :
							foreach( Hashtable hTemp in result ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) <= float.Parse(wheres[i+1]) )
									temp.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eGreaterThan :
							foreach( Hashtable hTemp in result ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) >= float.Parse(wheres[i+1]) )
									temp.Add(hTemp);
							}
							break;
					}
					result = temp;
				} else {
					// Any condition not preceded by AND appends its matches from the full table to
					// the result. A second condition joined by another word therefore gives a
					// union, which can contain the same row twice.
					switch ( hashOperators[wheres[i]] ) {
						case ENUM_OPERATORS.eEqual :
							foreach( Hashtable hTemp in srcData ) {
								if ( (hTemp[wheres[i-1]] as string) == wheres[i+1] )
									result.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eNotEqual :
							foreach( Hashtable hTemp in srcData ) {
								if ( (hTemp[wheres[i-1]] as string) != wheres[i+1] ) 
									result.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eLess :
							foreach( Hashtable hTemp in srcData ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) < float.Parse(wheres[i+1]) ) 
									result.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eGreater :
							foreach( Hashtable hTemp in srcData ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) > float.Parse(wheres[i+1]) )
									result.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eLessThan :
							foreach( Hashtable hTemp in srcData ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) <= float.Parse(wheres[i+1]) )
									result.Add(hTemp);
							}
							break;
						case ENUM_OPERATORS.eGreaterThan :
							foreach( Hashtable hTemp in srcData ) {
								if ( float.Parse(hTemp[wheres[i-1]] as string) >= float.Parse(wheres[i+1]) )
									result.Add(hTemp);
							}
							break;
					}
				}
			}
		}
	
		if ( result.Count < 1 ) return queryData;
		if ( !string.IsNullOrEmpty(strLimit) ) {
			List<Hashtable> temp = new List<Hashtable>();
			string [] sTemp = strLimit.Split(',');
			int start = int.Parse(sTemp[0]);
			// The limit is an offset and a count, with the end capped at the row count. For
			// example, "2,3" on 4 rows keeps indexes 2 and 3.
			int end = Math.Min(int.Parse(sTemp[0])+int.Parse(sTemp[1]),result.Count);

			for ( int i = start; i < end; ++i ) {
				temp.Add(result[i]);
			}
			result = temp;
		}
		string [] selects = strSelectProp.Split(',');
		
		// "*" returns the stored row objects themselves. With no where and no limit, it returns
		// the table's own list, so changes to it alter the store.
		if (selects[0].Equals("*"))
			return result;

		foreach( Hashtable hTemp in result) {
			Hashtable temp = new Hashtable();
			foreach (string s in selects ) {
				// A selected column a row lacks is stored as null.
				temp.Add(s,hTemp[s] as string);
			}
			queryData.Add(temp);
		}
		return queryData;
	}
	/// <summary>
	/// 게임 종료 시
	/// </summary>
	protected override void OnDestroy() {
		// Only the base teardown runs; the loaded tables are not cleared here.
		base.OnDestroy ();
	}

}
