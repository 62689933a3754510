/// <summary>
/// Pairs a count with a date string, both stored exactly as given.
/// </summary>
public class PromotionHistory
{
    public int count;
    public string date;
    
    public PromotionHistory(int count, string date)
    {
        this.count = count;
        this.date = date;
    }
}
