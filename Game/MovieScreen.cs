/// <summary>
/// A ManagedBehaviour subclass that adds no members of its own.
/// </summary>
public class MovieScreen : ManagedBehaviour
{
}
