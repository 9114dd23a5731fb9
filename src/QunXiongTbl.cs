/*
 * Holds the table name, the column names and the row-key format for the "qunxiong" resource table.
 * Rows are keyed by stage ids.
 */
using UnityEngine;

public class QunXiongTbl {

	public const string QunXiong_tbl = "qunxiong";

	public const string QunXiong_id = "id";
	public const string QunXiong_title = "title";
	public const string QunXiong_titleLock = "titlelock";
	public const string QunXiong_daguandesp1 = "daguandesp1";
	public const string QunXiong_daguandesp2 = "daguandesp2";
	public const string QunXiong_desp = "desp";
	public const string QunXiong_country = "country";
	public const string QunXiong_icon = "icon";
	public const string QunXiong_disableicon = "disableicon";
	public const string QunXiong_frame = "frame";
	public const string QunXiong_disableframe = "disableframe";

	/// <summary>
	/// For example, daguan 3 gives "qunxiong_3".
	/// </summary>
	public static string GetDaGuanKey(int daguan){
		return "qunxiong_"+daguan;
	}

	/// <summary>
	/// For example, daguan 3 and xiaoGuan 2 give "qunxiong_3_2". This leaves the top-level key as a
	/// prefix of each sub-stage key.
	/// </summary>
	public static string GetXiaoGuanKey(int daguan, int xiaoGuan){
		return "qunxiong_"+daguan+"_"+xiaoGuan;
	}
}
