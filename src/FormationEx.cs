/*
 * Pairs a Formation with a pool of WuJiangBase and resolves the formation's four named positions
 * against that pool, by name, to sum their fight values.
 */
using System.Collections.Generic;

public class FormationEx {
	public Formation formation;
	public List<WuJiangBase> wuJiangs;
	
	public FormationEx() {
		wuJiangs = new List<WuJiangBase>();
	}
	
	/// <summary>
	/// Empty or unmatched positions add 0; e.g. fights 100, none, 250 and 50 at positions 1 to 4
	/// give 400.
	/// </summary>
	public int formationFight() {
		int fight = 0;
		var wuj = formationWuJiang(1);
		fight += wuj != null ? wuj.fight : 0;
		wuj = formationWuJiang(2);
		fight += wuj != null ? wuj.fight : 0;
		wuj = formationWuJiang(3);
		fight += wuj != null ? wuj.fight : 0;
		wuj = formationWuJiang(4);
		fight += wuj != null ? wuj.fight : 0;
		return fight;
	}
	
	/// <summary>
	/// Needs formation assigned; returns null when the position has no name, the pool is null or no
	/// entry's name matches, else the first match.
	/// </summary>
	public WuJiangBase formationWuJiang(int pos) {
		string name = formation.checkWuJiangName(pos);
		if(!string.IsNullOrEmpty(name)) {
			if(wuJiangs != null) {
				for(int i = 0; i < wuJiangs.Count; i ++) {
					if(wuJiangs[i].name.Equals(name)) {
						return wuJiangs[i];
					}
				}
			}
		}
		return null;
	}
}
