/*
 * Holds the Rule table name and its column names, used to look up rule text by type.
 */
using UnityEngine;

public class RuleTbl {
	public const string Rule_table = "Rule";
	public const string Rule_type = "type";
	public const string Rule_title1 = "title1";
	public const string Rule_title2 = "title2";
	public const string Rule_content = "content";
}
