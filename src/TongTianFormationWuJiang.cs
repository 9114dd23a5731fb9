/*
 * Formation slot component for the TongTian lineup, using TongTianWuJiangEx data.
 */
using UnityEngine;

public class TongTianFormationWuJiang : FormationBaseWuJiang<TongTianWuJiangEx> {
}
