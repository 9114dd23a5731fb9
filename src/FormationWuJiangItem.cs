/*
 * Binds the generic formation list item to FormationWuJiangEx units.
 */
using UnityEngine;

public class FormationWuJiangItem : FormationBaseListItem<FormationWuJiangEx>
{
}
