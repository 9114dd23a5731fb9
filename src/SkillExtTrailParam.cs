/// <summary>
/// 技能飞行拖尾的参数。
/// </summary>
public class SkillExtTrailParam
{
    public Soldier target;
    public bool pbTrailDown;
}
