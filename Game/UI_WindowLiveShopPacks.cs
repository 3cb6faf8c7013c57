using FENSANOR.NGUI;

/// <summary>
/// The live shop's pack window. Only its pack slots are named in this code: a text typer marks which
/// slot it belongs to.
/// </summary>
public class UI_WindowLiveShopPacks : AJPWWindow
{
	public enum PackPosition
	{
		Left,
		Middle,
		Right,
	}
}
