/// <summary>
/// Holds one int in a class so every holder of the instance sees changes.
/// </summary>
public class RefInt
{
    public int i;
    
    public RefInt(int value)
    {
        i = value;
    }
}
