using FENSANOR.NGUI;

/// <summary>
/// The older generation's loading window (a UIWindow): the screens of that generation hide their
/// own content while it is open.
/// </summary>
public class UI_Window_Loading : UIWindow
{
	public static UI_Window_Loading instance { get; private set; }

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
	}

	public override void MOnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		base.MOnDestroy();
	}
}
