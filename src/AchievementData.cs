/// <summary>
/// Holds one achievement's name, title and content text, value and award.
/// </summary>
public class AchievementData
{
    public AchievementName name;
    public string titile;
    public string content;
    public int value;
    public int award;
}
