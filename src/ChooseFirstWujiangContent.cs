/*
 * Holds one candidate slot's name label, selection marker and id string.
 */
using UnityEngine;

public class ChooseFirstWujiangContent : MonoBehaviour {
    public UILabel name;
	public GameObject choose;
	
	private string id;
	
	public string wujiangid
	{
		set
		{
			id = value;
		}
		
		get
		{
			return id;
		}
	}
}
