/*
 * Binds the generic formation slot view to FormationWuJiangEx units.
 */
using UnityEngine;

public class FormationWuJiang : FormationBaseWuJiang<FormationWuJiangEx>
{
    
}
