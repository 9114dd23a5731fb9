/*
 * Loads every resource table once from a single ResRoot object (a protobuf contract) and serves
 * each one by name as an IResTable. LoadTables pairs each entry of tableNames with the ResFile at
 * the same index and turns every ResItem into a column of values. It then indexes rows by the
 * values of the first column. GetTable and its alias methods call Init lazily, and Init loads only
 * while s_IsLoaded is false, so a reload needs Reset first. ResTableFullNameWrapper builds asset
 * names with fixed string patterns and reads actor, skill and per-job state tables through
 * GetTable.
 */
using UnityEngine;

using System;




using System.Collections.Generic;


using ProtoBuf;

using LocalUtils;





public static class ResTableContainer

{

	private const string TABLE_ROOT = "./Assets/LocalResource.bundle/ResTable/";

	private const string ROOT_NAME = "resRoot";

	private const string EXTENSION = ".res";

	public const char SPLIT_TAG = ';';



	#region table name and column name

	/// <summary>
	/// Table names and column names as they are stored in the data. Entries with a table prefix,
	/// such as equip_atlasName or skill_title, hold the same raw column string as the unprefixed
	/// entry, so one stored name is addressed under different tables.
	/// </summary>
	public const string actor = "actor";

	public const string actorName = "actorName";

	public const string actorType = "actorType";

	public const string atlasName = "atlasName";

	public const string headFullName = "headFullName";

	public const string modName = "modName";

	public const string title = "title";

	public const string desp = "desp";

	public const string job = "job";

	public const string actor_mod = "actor_mod";

	public const string modFullName = "modFullName";

	public const string allMatFullName = "allMatFullName";

	public const string headMatFullName = "headMatFullName";

	public const string bodyMatFullName = "bodyMatFullName";

	public const string actor_res = "actor_res";

	public const string actorFullName = "actorFullName";

	public const string atk1FxFullName = "atk1FxFullName";

	public const string atk2FxFullName = "atk2FxFullName";

	public const string atk3FxFullName = "atk3FxFullName";

	public const string atk4FxFullName = "atk4FxFullName";

	public const string equip = "equip";

	public const string equipName = "equipName";

	public const string equipType = "equipType";

	public const string equip_atlasName = "atlasName";

	public const string iconFullName = "iconFullName";

	public const string equip_title = "title";

	public const string equip_desp = "desp";

	public const string addition = "addition";

	public const string equip_mod = "equip_mod";

	public const string equipFullName = "equipFullName";

	public const string fxName = "fxName";

	public const string equip_modFullName = "modFullName";

	public const string matFullName = "matFullName";

	public const string scaleX = "scaleX";

	public const string scaleY = "scaleY";

	public const string scaleZ = "scaleZ";

	public const string karma = "karma";

	public const string karmaName = "karmaName";

	public const string karma_title = "title";

	public const string karma_desp = "desp";

	public const string mat = "mat";

	public const string mat_matFullName = "matFullName";

	public const string texFullName = "texFullName";

	public const string shaderFullName = "shaderFullName";

	public const string skill = "skill";

	public const string skillName = "skillName";

	public const string skill_atlasName = "atlasName";

	public const string skill_iconFullName = "iconFullName";

	public const string skill_title = "title";

	public const string skill_desp = "desp";

	public const string skillArtName = "skillArtName";

	public const string skill_res = "skill_res";

	public const string skillFullName = "skillFullName";

	public const string prepareActionFullName = "prepareActionFullName";

	public const string prepareShowFxFullName = "prepareShowFxFullName";

	public const string prepareFxFullName = "prepareFxFullName";

	public const string prepareLeftHandFxFullName = "prepareLeftHandFxFullName";

	public const string prepareRightHandFxFullName = "prepareRightHandFxFullName";

	public const string prepareChestFxFullName = "prepareChestFxFullName";

	public const string prepareSoundFullName = "prepareSoundFullName";

	public const string prepareSoundDelaySec = "prepareSoundDelaySec";

	public const string actionFullName = "actionFullName";

	public const string shootFxFullName = "shootFxFullName";

	public const string shootLeftHandFxFullName = "shootLeftHandFxFullName";

	public const string shootRightHandFxFullName = "shootRightHandFxFullName";

	public const string shootChestFxFullName = "shootChestFxFullName";

	public const string shootSoundFullName = "shootSoundFullName";

	public const string shootSoundDelaySec = "shootSoundDelaySec";

	public const string flyFxFullName = "flyFxFullName";

	public const string flySoundFullName = "flySoundFullName";

	public const string flySoundDelaySec = "flySoundDelaySec";

	public const string targetFxFullName = "targetFxFullName";

	public const string targetSoundFullName = "targetSoundFullName";

	public const string targetSoundDelaySec = "targetSoundDelaySec";

	public const string hitFxFullName = "hitFxFullName";

	public const string hitChestFxFullName = "hitChestFxFullName";

	public const string hitHeadFxFullName = "hitHeadFxFullName";

	public const string hitSoundFullName = "hitSoundFullName";

	public const string hitSoundDelaySec = "hitSoundDelaySec";

	public const string hitDieType = "hitDieType";

	public const string hitActionType = "hitActionType";

	public const string hitShakeTime = "hitShakeTime";

	public const string hitShakeStrength = "hitShakeStrength";

	public const string colliderFullName = "colliderFullName";

	public const string buffHitFxFullName = "buffHitFxFullName";

	public const string buffHitChestFxFullName = "buffHitChestFxFullName";

	public const string buffHitHeadFxFullName = "buffHitHeadFxFullName";

	public const string skill_buff_res = "skill_buff_res";

	public const string buffId = "buffId";

	public const string fxFullName = "fxFullName";

	public const string posId = "posId";

	public const string limit = "limit";

	public const string tip = "tip";

	public const string spriteName = "spriteName";

	public const string spec_fx_res = "spec_fx_res";

	public const string fxType = "fxType";

	public const string spec_fxFullName = "fxFullName";

	public const string state = "state";

	public const string actionName = "actionName";

	public const string state_fxName = "fxName";

	public const string soundName = "soundName";

	public const string atk1 = "atk1";

	public const string atk2 = "atk2";

	public const string atk3 = "atk3";

	public const string atkAll = "atkAll";

	public const string hit = "hit";

	public const string hitLoop = "hitLoop";

	public const string parry = "parry";

	public const string prepare = "prepare";

	public const string stand = "stand";

	public const string dieFront = "dieFront";

	public const string dieBack = "dieBack";

	public const string up = "up";

	public const string win = "win";

	public const string win2 = "win2";

	public const string run = "run";

	public const string stun = "stun";

	public const string train = "train";

	public const string trainName = "trainName";

	public const string train_iconFullName = "iconFullName";

	public const string train_title = "title";

	public const string train_desp = "desp";

	public const string showAni = "showAni";

	public const string name = "name";

	public const string showAni_prepare = "prepare";

	public const string preparesound = "preparesound";

	public const string attack = "attack";

	public const string attacksound = "attacksound";

	public const string mainAni = "mainAni";

	public const string mainAni_name = "name";

	public const string mainAni_stand = "stand";

	public const string standsound = "standsound";

	public const string playing = "playing";

	public const string playingsound = "playingsound";

	public const string visit = "visit";

	public const string visitsound = "visitsound";

	/// <summary>
	/// jobTbl and job hold the same string: one is used as a table name, the other as a column of
	/// the actor table.
	/// </summary>
	public const string jobTbl = "job";

	public const string jobName = "jobName";

	public const string range1StartF = "range1StartF";

	public const string range3StartF = "range3StartF";

	/// <summary>
	/// Format templates for string.Format; for example, string.Format(meleeStartF, 2) gives
	/// "melee2StartF".
	/// </summary>
	public const string meleeStartF = "melee{0}StartF";

	public const string meleeEndF = "melee{0}EndF";



	public const int COMBO_NUM = 4;



	public const string state_actionFullName = "actionFullName";

	public const string state_fxFullName = "fxFullName";

	public const string soundFullName = "soundFullName";

	public const string soundDelaySec = "soundDelaySec";

	public const string pve_daguan = "pve_daguan";

	public const string daguanID = "daguanID";

	public const string logo = "logo";

	public const string daguan_name = "name";

	public const string daguan_title = "title";

	public const string pve_xiaoguan = "pve_xiaoguan";

	public const string xiaoguanID = "xiaoguanID";

	public const string xiaoguan_title = "title";

	public const string desc = "desc";

	public const string x = "x";

	public const string y = "y";

	public const string pve_liezhuan = "pve_liezhuan";

	public const string liezhuanID = "liezhuanID";

	public const string liezhuan_logo = "logo";

	public const string liezhuan_name = "name";

	public const string liezhuan_desc = "desc";

	public const string dialog = "dialog";

	public const string id = "id";

	public const string wujiang = "wujiang";

	public const string content = "content";

	public const string item = "item";

	public const string itemId = "itemId";

	public const string item_atlasName = "atlasName";

	public const string item_logo = "logo";

	public const string color = "color";

	public const string item_name = "name";

	public const string desc1 = "desc1";

	public const string desc2 = "desc2";

	public const string guide = "guide";

	public const string index = "index";

	public const string step = "step";

	public const string windowName = "windowName";

	public const string objName = "objName";

	public const string count = "count";

	public const string sub = "sub";

	public const string hintCond = "hintCond";

	public const string hint = "hint";

	public const string returnStep = "returnStep";

	public const string pause = "pause";

	public const string dialogName = "dialogName";

	public const string skipReset = "skipReset";

	public const string gameover = "gameover";

	public const string gameover_win = "win";

	public const string slowFactor = "slowFactor";

	public const string slowSec = "slowSec";

	public const string beginSlowF = "beginSlowF";

	public const string zoomInDist = "zoomInDist";

	public const string zoomTweenType = "zoomTweenType";

	public const string exposeFactor = "exposeFactor";

	public const string scene_fx = "scene_fx";

	public const string sceneFxName = "sceneFxName";

	public const string scene1FxFullName = "scene1FxFullName";

	public const string scene2FxFullName = "scene2FxFullName";

	public const string wujiangfx = "wujiangfx";

	public const string wujiangfx_wujiang = "wujiang";

	public const string head = "head";

	public const string chest = "chest";

	public const string shoulderL = "shoulderL";

	public const string shoulderR = "shoulderR";

	public const string waist = "waist";

	public const string forearmL = "forearmL";

	public const string forearmR = "forearmR";

	public const string deploy_world_boss = "deploy_world_boss";

	public const string bossName = "bossName";

	public const string boss_scaleX = "scaleX";

	public const string boss_scaleY = "scaleY";

	public const string boss_scaleZ = "scaleZ";

	public const string dub_res = "dub_res";

	public const string dub_actorFullName = "actorFullName";

	public const string sound_state = "sound_state";

	public const string sound_state_actorFullName = "actorFullName";

	#endregion



	/// <summary>
	/// s_IsLoaded guards Init and s_ResRoot guards LoadTables. Reset clears both, so the next Init
	/// loads again.
	/// </summary>
	private static bool s_IsLoaded;

	private static ResRoot s_ResRoot;

	/// <summary>
	/// Keyed by table name. Filled only by LoadTables and emptied by Init before each load.
	/// </summary>
	private static Dictionary<string, TableRec> s_TableDict = new Dictionary<string, TableRec>();



	private static void LoadTables()

	{

		// A root that is already held means the tables were loaded, so a second call returns at
		// once.
		if (s_ResRoot != null)

			return;



		s_ResRoot = SysDelegate.loadResRoot(ROOT_NAME, true);



		for (int i = 0; i < s_ResRoot.tableNames.Count; ++i)

		{

			// Table i takes its name from tableNames[i] and its data from tableFile[i], so both
			// lists must stay in the same order. Dictionary.Add throws if two tables share a name.
			TableRec table = new TableRec(s_ResRoot.tableNames[i]);

			s_TableDict.Add(table.Name, table);



			List<ResItem> items = s_ResRoot.tableFile[i].items;



			for (int j = 0; j < items.Count; ++j)

			{

				// Each item is one column: its name is the column name and values holds one cell
				// per row. Rows are read by a shared index across columns, so every column needs
				// at least as many cells as the key column.
				table.Add(items[j].name, items[j].values);

			}



			// The first item's column becomes the key column. For example, items named ["id",
			// "title"] make the id values the row keys and leave title as the only data column.
			table.HashKey(items[0].name);

		}

	}



	private static void RemoveTable(string tableName)

	{

		s_TableDict.Remove(tableName);

	}



	/// <summary>
	/// Only drops the flags and the root. Tables already in s_TableDict stay readable until the
	/// next Init or GetTable clears and reloads them.
	/// </summary>
	public static void Reset()

	{

		s_IsLoaded = false;

		s_ResRoot = null;

	}



	/// <summary>
	/// Clears s_TableDict before loading so no tables from an earlier load survive. Calls after the
	/// first do nothing until Reset.
	/// </summary>
	public static void Init()

	{

		if (!s_IsLoaded)

		{

			s_IsLoaded = true;

			s_TableDict.Clear();

			LoadTables();

		}

	}



	// Callers use these names for Init and GetTable.
	public static void C() { Init(); }
	// The battle's tables come from the same file.
	public static void InitBattle() { Init(); }
	/// <summary>
	/// Each of these forwards its argument unchanged to GetTable.
	/// </summary>
	public static IResTable Get(string tableName) { return GetTable(tableName); }
	public static IResTable ecj(string tableName) { return GetTable(tableName); }
	public static IResTable Instance(string tableName) { return GetTable(tableName); }
	public static IResTable GetResTable(string tableName) { return GetTable(tableName); }
	public static IResTable Load(string tableName) { return GetTable(tableName); }

	/// <summary>
	/// Initializes on first use. An unknown name logs an error and returns null.
	/// </summary>
	public static IResTable GetTable(string tableName)

	{

		if (!s_IsLoaded)

			Init();



		TableRec table;

		s_TableDict.TryGetValue(tableName, out table);



		if (table == null)

			Debug.LogError("no table named by " + tableName);



		return table;

	}



	/// <summary>
	/// Serialized root: field 1 lists the table names and field 2 the matching table files, both
	/// marked required.
	/// </summary>
	[ProtoContract()]

	public class ResRoot

	{

		[ProtoMember(1, IsRequired = true)]

		public List<string> tableNames;



		[ProtoMember(2, IsRequired = true)]

		public List<ResFile> tableFile;



		public ResRoot()

		{

			tableNames = new List<string>();

			tableFile = new List<ResFile>();

		}

	}



	/// <summary>
	/// One table's data as a list of columns.
	/// </summary>
	[ProtoContract()]

	public class ResFile

	{

		[ProtoMember(1, IsRequired = true)]

		public List<ResItem> items;



		public ResFile()

		{

			items = new List<ResItem>();

		}

	}



	/// <summary>
	/// One column: field 1 is the column name, field 2 its cells in row order.
	/// </summary>
	[ProtoContract()]

	public class ResItem

	{

		[ProtoMember(1, IsRequired = true)]

		public string name;



		[ProtoMember(2, IsRequired = true)]

		public List<string> values;



		public ResItem()

		{

			values = new List<string>();

		}

	}



	#region internal class TableRecord

	/// <summary>
	/// Column store. m_ResTable maps a column name to its cells, and m_RowIndex maps a key-column
	/// value to its row index. After HashKey, the key column lives only in m_KeyBlock under the
	/// name m_key.
	/// </summary>
	private class TableRec : IResTable

	{

		string m_Name;

		string m_key;

		List<string> m_KeyBlock;

		Dictionary<string, List<string>> m_ResTable = new Dictionary<string, List<string>>();

		Dictionary<string, int> m_RowIndex = new Dictionary<string, int>();

		public TableRec(string name)

		{

			m_KeyBlock = new List<string>();

			this.m_Name = name;

		}



		public void Clear()

		{

			m_ResTable.Clear();

			m_RowIndex.Clear();

			m_KeyBlock.Clear();

			m_key = null;

		}



		/// <summary>
		/// Indexer assignment, so a repeated column name replaces the earlier list instead of
		/// throwing. The caller's list is stored by reference.
		/// </summary>
		public void Add(string colName, List<string> elemList)

		{

			m_ResTable[colName] = elemList;

		}



		public string Name

		{

			get { return m_Name; }

		}



		/// <summary>
		/// The key column is found through m_key, because HashKey removed it from m_ResTable. Empty
		/// cells are dropped, so positions in the result need not match row indices: ["a", "", "b"]
		/// yields ["a", "b"]. An unknown column returns null.
		/// </summary>
		public string[] GetCol(string columnName)

		{

			List<string> colList;



			if (!m_ResTable.TryGetValue(columnName, out colList))

			{

				if (columnName == m_key)

					colList = m_KeyBlock;

				else

					return null;

			}



			return colList.FindAll(FindNotNull).ToArray();

		}



		/// <summary>
		/// Finds the row index for key, then takes that index from every column whose name differs
		/// from key. Column order follows the dictionary's enumeration, and an unknown key returns
		/// null.
		/// </summary>
		public string[] GetRowAll(string key)

		{

			int index;



			if (!m_RowIndex.TryGetValue(key, out index))

				return null;



			List<string> row = new List<string>(m_ResTable.Count);



			AOTSafe.Foreach<KeyValuePair<string, List<string>>>(m_ResTable, delegate(KeyValuePair<string, List<string>> kv)

			{ if (kv.Key != key) row.Add(kv.Value[index]); });



			return row.ToArray();

		}



		/// <summary>
		/// Same as the array overload, but fills caller-owned lists in step, so row[i] belongs to
		/// column colNameOfRow[i]. On an unknown key it returns false and leaves both lists
		/// untouched.
		/// </summary>
		public bool GetRowAll(string key, List<string> row, List<string> colNameOfRow)

		{

			int index;



			if (!m_RowIndex.TryGetValue(key, out index))

				return false;

			

			row.Clear();

			colNameOfRow.Clear();



			foreach (KeyValuePair<string, List<string>> kv in m_ResTable)

			{

				if (kv.Key != key)

				{

					row.Add(kv.Value[index]);

					colNameOfRow.Add(kv.Key);

				}

			}



			return true;

		}



		/// <summary>
		/// The result has one entry per requested column, in request order. A missing column logs
		/// an error and adds string.Empty so later positions stay aligned. An unknown key returns
		/// null.
		/// </summary>
		public string[] GetRow(string key, params string[] columnName)

		{

			int index;



			if (!m_RowIndex.TryGetValue(key, out index))

				return null;



			List<string> row = new List<string>(columnName.Length);

		

			List<string> elemList;



			for (int i = 0; i < columnName.Length; ++i)

			{

				if (m_ResTable.TryGetValue(columnName[i], out elemList))

				{

					row.Add(elemList[index]);

				}

				else

				{

					Debug.LogError("columnName " + columnName[i] + " is not existed.");

					row.Add(string.Empty);

				}

			}



			return row.ToArray();

		}



		/// <summary>
		/// null is rejected first because Dictionary.ContainsKey throws ArgumentNullException on a
		/// null key.
		/// </summary>
		public bool HasKey(string key)

		{

			if (key == null)

			{

				Debug.LogError("key is null.");

				return false;

			}



			return m_RowIndex.ContainsKey(key);

		}



		/// <summary>
		/// Returns null for a null key, an unknown key or an unknown column. The key column itself
		/// cannot be read here, since HashKey removed it from m_ResTable.
		/// </summary>
		public string Get(string key, string columnName)

		{

			if (key == null)

				return null;



			int index;



			if (!m_RowIndex.TryGetValue(key, out index))

				return null;



			List<string> elemList;



			if (!m_ResTable.TryGetValue(columnName, out elemList))

				return null;



			return elemList[index];

		}



		/// <summary>
		/// Builds m_RowIndex from the named column, mapping the value in row i to i, then moves
		/// that column out of m_ResTable into m_KeyBlock. Call it once per table after all Add
		/// calls, since the assertion expects m_key still unset; Clear resets it.
		/// </summary>
		public void HashKey(string colName)

		{

			List<string> keyBlock = m_ResTable[colName];



			m_RowIndex.Clear();



			bool dup = false;



			for (int i = 0; i < keyBlock.Count; ++i)

			{

				// Stops at the first repeated value.
				if (m_RowIndex.ContainsKey(keyBlock[i]))

				{

					dup = true;

					break;

				}



				m_RowIndex.Add(keyBlock[i], i);

			}



			// With a repeated key the whole index is emptied, so every row lookup on this table
			// then misses.
			if (dup)

				m_RowIndex.Clear();



			Utils.Assert(string.IsNullOrEmpty(m_key), null);

			m_key = colName;

			m_KeyBlock = keyBlock;

			// From here on the key column is reachable only through GetCol.
			m_ResTable.Remove(m_key);

		}

		

		/// <summary>
		/// Keeps only non-empty cells for GetCol.
		/// </summary>
		private static bool FindNotNull(string p)

		{

			return p.Length > 0;

		}

	}

	#endregion

}



/// <summary>
/// Builds asset full names from fixed string patterns and reads some of them from tables via
/// ResTableContainer.GetTable.
/// </summary>
public static class ResTableFullNameWrapper

{

	/// <summary>
	/// Reads job and modName from the actor row keyed by actorName and joins them. For example, job
	/// "a" and modName "b" give "mod_a_b".
	/// </summary>
	public static string GetModFullName(string actorName)

	{

		IResTable actorTable = ResTableContainer.GetTable(ResTableContainer.actor);

		string job = actorTable.Get(actorName, ResTableContainer.job);

		string modName = actorTable.Get(actorName, ResTableContainer.modName);



		return GetModFullName(job, modName);

	}



	public static string GetModFullName(string jobName, string modName)

	{

		return string.Format("mod_{0}_{1}", jobName, modName);

	}



	/// <summary>
	/// Suffix helpers: modName "m" gives "m_head" here, and "m_body" or "m_all" below.
	/// </summary>
	public static string GetTransformFullName_head(string modName)

	{

		return string.Format("{0}_head", modName);

	}



	public static string GetTransformFullName_body(string modName)

	{

		return string.Format("{0}_body", modName);

	}



	public static string GetTransformFullName_all(string modName)

	{

		return string.Format("{0}_all", modName);

	}



	public static string GetActionFullName(string jobName, string actionName)

	{

		return string.Format("@{0}_{1}", jobName, actionName);

	}



	/// <summary>
	/// Prefixes '@' to a stored name. null or empty maps to null, so a missing cell stays missing
	/// instead of becoming "@".
	/// </summary>
	public static string AjustActionFullName(string actionFullName)

	{

		if (string.IsNullOrEmpty(actionFullName))

			return null;



		return string.Format("@{0}", actionFullName);

	}



	/// <summary>
	/// Names already containing "skill_def_" are returned unchanged; otherwise job "a" and skill
	/// "b" give "skill_a_b".
	/// </summary>
	public static string GetSkillFullName(string jobName, string skillName)

	{

		if (skillName.Contains("skill_def_"))

			return skillName;



		return string.Format("skill_{0}_{1}", jobName, skillName);

	}



	/// <summary>
	/// Fixed prefixes: "x" gives "mat_x" here, "tex_x" and "scene_x" below.
	/// </summary>
	public static string GetMatFullName(string matName)

	{

		return string.Format("mat_{0}", matName);

	}



	public static string GetTexFullName(string texName)

	{

		return string.Format("tex_{0}", texName);

	}



	public static string GetSceneFullName(string sceneName)

	{

		return string.Format("scene_{0}", sceneName);

	}



	/// <summary>
	/// Only Day and Night produce a name; any other LightmapTime value returns null.
	/// </summary>
	public static string GetLightmapFullName(string sceneFullName, LightmapTime time)

	{

		switch (time)

		{

			case LightmapTime.Day:

				return string.Format("lm_day_{0}", sceneFullName);

			case LightmapTime.Night:

				return string.Format("lm_night_{0}", sceneFullName);

		}



		return null;

	}



	/// <summary>
	/// Name of the per-job state table; for example, job "a" gives "a_state".
	/// </summary>
	public static string GetJobStateTblName(string jobName)

	{

		return string.Format("{0}_{1}", jobName, ResTableContainer.state);

	}



	/// <summary>
	/// Differs from GetFxFullName only by letter case. This one builds "fx_scene_" names; the
	/// two-argument one builds "fx_person_" names per job.
	/// </summary>
	public static string GetFXFullName(string fxName)

	{

		return string.Format("fx_scene_{0}", fxName);

	}



	public static string GetFxFullName(string jobName, string fxName)

	{

		return string.Format("fx_person_{0}_{1}", jobName, fxName);

	}



	public static string GetSoundFullName(string soundName)

	{

		return string.Format("sound_{0}", soundName);

	}



	/// <summary>
	/// Reads actionFullName from the skill_res row keyed by the skill full name, then prefixes '@'.
	/// A missing row or cell yields null.
	/// </summary>
	public static string GetActionFullNameOfSkill(string skillFullName)

	{

		IResTable skillResTable = ResTableContainer.GetTable(ResTableContainer.skill_res);

		string actionFullName = skillResTable.Get(skillFullName, ResTableContainer.actionFullName);



		return ResTableFullNameWrapper.AjustActionFullName(actionFullName);

	}



	/// <summary>
	/// Clears result first. A comma takes priority over an apostrophe: "a,b'c" gives [a, b'c] as
	/// Rand, "a'b" gives [a, b] as SeqLoop, and a string with neither gives itself as Single. Empty
	/// pieces are dropped, so "a,,b" gives [a, b].
	/// </summary>
	public static ActionType ParseActionFullName(string actionFullNames, List<string> result)

	{

		result.Clear();



		if (actionFullNames.Contains(","))

		{

			string[] acts = actionFullNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);



			result.AddRange(acts);

			return ActionType.Rand;

		}

		else if (actionFullNames.Contains("\'"))

		{

			string[] acts = actionFullNames.Split(new char[] { '\'' }, StringSplitOptions.RemoveEmptyEntries);



			result.AddRange(acts);

			return ActionType.SeqLoop;

		}



		result.Add(actionFullNames);

		return ActionType.Single;

	}



	/// <summary>
	/// State tables have one row per field and one column per state, so the row key is
	/// soundDelaySec and the column is the state. A missing table returns 0, and an unparsable cell
	/// falls back to the 0 passed to Utils.TryParse.
	/// </summary>
	public static float GetSoundDelaySecFromStateTbl(string jobName, string state)

	{

		string jobStateTblName = GetJobStateTblName(jobName);

		IResTable jobstateTable = ResTableContainer.GetTable(jobStateTblName);



		if (jobstateTable == null)

		{

			Debug.LogError(string.Format("no state table for jobstate {0}", jobStateTblName));

			return 0;

		}



		return Utils.TryParse(jobstateTable.Get(ResTableContainer.soundDelaySec, state), (float)0);

	}



	/// <summary>
	/// Maps the resource type to a row name, then reads that row in the state's column. A missing
	/// table logs an error and returns null.
	/// </summary>
	public static string GetResFullNameFromStateTbl(string jobName, string state, ResType type)

	{

		string jobStateTblName = GetJobStateTblName(jobName);

		IResTable jobstateTable = ResTableContainer.GetTable(jobStateTblName);



		string result = null;

		string columnName = null;



		if (jobstateTable != null)

		{

			switch (type)

			{

				case ResType.Action:

					columnName = ResTableContainer.actionFullName;

					break;

				case ResType.Fx:

					columnName = ResTableContainer.fxFullName;

					break;

				case ResType.Sound:

					columnName = ResTableContainer.soundFullName;

					break;

			}



			// Row name first, state second, matching the rows-as-fields layout of state tables.
			result = jobstateTable.Get(columnName, state);



			if (type == ResType.Action)

			{

				// 动作类需进行特殊处理，必须在前面添加‘@’。

				if (!string.IsNullOrEmpty(result))

				{

					result = ResTableFullNameWrapper.AjustActionFullName(result);

				}

			}

		}

		else

		{

			Debug.LogError(string.Format("no state table for jobstate {0}", jobStateTblName));

		}



		return result;

	}



	/// <summary>
	/// Returns one parsed delay per state column of the soundDelaySec row, in the table's column
	/// order, or null if the job has no state table.
	/// </summary>
	public static float[] GetSoundDelaySecsFromStateTbl(string jobName)

	{

		string jobStateTblName = GetJobStateTblName(jobName);

		IResTable jobstateTable = ResTableContainer.GetTable(jobStateTblName);



		if (jobstateTable == null)

		{

			Debug.LogError(string.Format("no state table for jobstate {0}", jobStateTblName));

			return null;

		}



		string[] strDelaySecs = jobstateTable.GetRowAll(ResTableContainer.soundDelaySec);

		int len = strDelaySecs.Length;

		float[] floatDelaySec = new float[len];



		for (int i = 0; i < len; i++)

		{

			floatDelaySec[i] = Utils.TryParse(strDelaySecs[i], (float)0);

		}



		return floatDelaySec;

	}



	/// <summary>
	/// Returns the whole row for the chosen type across all states. Empty cells in the Action row
	/// are left as they are.
	/// </summary>
	public static string[] GetResFullNamesFromStateTbl(string jobName, ResType type)

	{

		string jobStateTblName = GetJobStateTblName(jobName);

		IResTable jobstateTable = ResTableContainer.GetTable(jobStateTblName);



		string[] results = null;

		string columnName = null;



		if (jobstateTable != null)

		{

			switch (type)

			{

				case ResType.Action:

					columnName = ResTableContainer.actionFullName;

					break;

				case ResType.Fx:

					columnName = ResTableContainer.fxFullName;

					break;

				case ResType.Sound:

					columnName = ResTableContainer.soundFullName;

					break;

			}



			results = jobstateTable.GetRowAll(columnName);



			if (type == ResType.Action)

			{

				// 动作类需进行特殊处理，必须在前面添加‘@’。

				for (int i = 0; i < results.Length; i++)

				{

					if (!string.IsNullOrEmpty(results[i]))

					{

						results[i] = ResTableFullNameWrapper.AjustActionFullName(results[i]);

					}

				}

			}

		}

		else

		{

			Debug.LogError(string.Format("no state table for jobstate {0}", jobStateTblName));

		}



		return results;

	}



	/// <summary>
	/// A null or empty key returns string.Empty, while an unknown key or column reaches Get and
	/// returns null.
	/// </summary>
	public static string GetItem(string tblName, string key, string colName)

	{

		if (string.IsNullOrEmpty(key))

			return string.Empty;



		IResTable table = ResTableContainer.GetTable(tblName);

		return table.Get(key, colName);

	}



	/// <summary>
	/// int.MinValue marks a missing or empty cell, after a logged warning. A non-numeric cell makes
	/// int.Parse throw FormatException.
	/// </summary>
	public static int GetIntItem(string tblName, string key, string colName)

	{

		string val = GetItem(tblName, key, colName);



		if (string.IsNullOrEmpty(val))

		{

			Debug.LogWarning(string.Format("tblName: {0}, key: {1}, colName: {2} is not defined.", tblName, key, colName));

			return int.MinValue;

		}



		return int.Parse(val);

	}

}
