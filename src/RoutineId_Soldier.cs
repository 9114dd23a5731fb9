/// <summary>
/// Routine ids; A and B share 4, and F and G share 8.
/// </summary>
public class RoutineId_Soldier : RoutineId_AB
{
    //1. follow      [forward]
    public const int A = 4;

    //2. locX follow [left, right, back]
    public const int B = 4;

    //3. locXZ follow[leftFront, rightFront, leftBack, rightBack]
    public const int C = 5;

    //4. buff [add, remove]
    public const int D = 6;

    //5. 复活
    public const int E = 7;

    //6. 开始释放技能
    public const int F = 8;

    //7. 技能状态改变
    public const int G = 8;

    //8. SoldierUpdate
    public const int H = 9;
}
