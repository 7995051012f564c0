/// <summary>
/// An empty class with a no-argument constructor and no state.
/// </summary>
public class WebComms
{
	public WebComms ()
	{
	}
}
