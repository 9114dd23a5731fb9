/// <summary>
/// 测试界面用的标签
/// </summary>
public class MyUILabel : UILabel
{
}
