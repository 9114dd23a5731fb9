/*
 * Protobuf bundle of the player's formations, counters and reward records, with copy helpers used
 * to snapshot it.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class WangZhePB {
	[ProtoMember(1, IsRequired = true)]
	public List<Formation> formations;
	[ProtoMember(2, IsRequired = true)]
	public WangZheInfo info;
	[ProtoMember(3, IsRequired = true)]
	public List<RewardRecord> records;
	
	public WangZhePB() {
		info = new WangZheInfo();
		formations = new List<Formation>();
		records = new List<RewardRecord>();
	}
	
	public WangZhePB Copied() {
		WangZhePB tmp = new WangZhePB();
		tmp.CopyFrom(this);
		return tmp;
	}
	
	/// <summary>
	/// With equal counts it copies into the existing Formation objects, so references held
	/// elsewhere see the values; otherwise it rebuilds the list with new objects.
	/// </summary>
	public void CopyFormation(List<Formation> formations) {
		if(this.formations.Count == formations.Count) {
			for(int i = 0; i < this.formations.Count; i ++) {
				this.formations[i].CopyFrom(formations[i]);
			}
		} else {
			this.formations.Clear();
			for(int i = 0; i < formations.Count; i ++) {
				Formation formation = new Formation();
				formation.CopyFrom(formations[i]);		
				this.formations.Add(formation);
			}
		}
	}
	
	public void CopyFrom(WangZhePB sou) {
		info.CopyFrom(sou.info);
		CopyFormation(sou.formations);
		// The records list is shared with sou, not copied.
		records = sou.records;
	}
	
	/// <summary>
	/// True only when there are at least three formations and each of the first three names someone
	/// at any of positions 1 to 4; e.g. a second formation with all four empty returns false. Any
	/// further formations are not checked.
	/// </summary>
	public bool allFormationed() {
		if(formations.Count < 3) {
			return false;
		}
		for(int i = 0; i < 3; i++) {
			var formation = formations[i];
			if(string.IsNullOrEmpty(formation.checkWuJiangName(1))) {
				if(string.IsNullOrEmpty(formation.checkWuJiangName(2))) {
					if(string.IsNullOrEmpty(formation.checkWuJiangName(3))) {
						if(string.IsNullOrEmpty(formation.checkWuJiangName(4))) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}

}
