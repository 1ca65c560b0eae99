/// <summary>
/// Window contract that can be toggled active and reports a short code string.
/// </summary>
public interface IGameSparkMessageWindow
{
    void SetActive(bool b);
    string GetShortCode();
}
