/// <summary>
/// 公共界面资源: the type of GameManager.CommonResUI, which nothing reads yet.
/// </summary>
public class GameRes
{
}
