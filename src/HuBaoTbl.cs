using UnityEngine;

/// <summary>
/// Key builder for the hubao resource table.
/// </summary>
public class HuBaoTbl {

	/// <summary>
	/// Type 2, grade 3 gives "hubao_2_3".
	/// </summary>
	public static string GetKey(int type, int grade){
		return "hubao_"+type+"_"+grade;
	}
}
