/*
 * Base contract for skill hit volumes. HitListener takes the attacker from skill.adder.
 */
using UnityEngine;
using LocalUtils;
using LocalUtils.AdditionalMath;

public abstract class ISkillCollider : MonoBehaviour
{
    public abstract void StartTest();
    public abstract void Halt();
    public abstract Soldier.Skill skill { get; set; }
    public abstract bool IsIndependent { get; }
}
