using FENSANOR.NGUI;

/// <summary>
/// The hunt's start window under the name that the map's pins and the add-avatar button use:
/// UI_Window_TreasureHunt_Start is one. It tells the open window, the map pin it was set to and
/// the hunt it shows.
/// </summary>
public abstract class UI_Window_TreasureHuntCreate : UIWindow
{
	public enum Mode
	{
		Start,
	}

	public static UI_Window_TreasureHuntCreate instance;

	protected TreasureHuntDef _treasureHuntDef;
	private UI_Btn_TreasureHunt_Create _treasureHuntCreateBtn;

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
	}

	protected override void OnClose()
	{
		base.OnClose();
		if (instance == this)
		{
			instance = null;
		}
	}

	public abstract void Setup(TreasureHuntDef inDef);

	public TreasureHuntDef GetTreasureHuntDef()
	{
		return _treasureHuntDef;
	}

	public void SetTreasureHuntCreateBtn(UI_Btn_TreasureHunt_Create inButton)
	{
		_treasureHuntCreateBtn = inButton;
	}

	/// <summary>
	/// The stop of the pin the window was set to; without one, the stop selected on the map.
	/// </summary>
	public int GetStopNumber()
	{
		if (_treasureHuntCreateBtn != null)
		{
			return _treasureHuntCreateBtn.stopNumber;
		}
		return UI_Window_TreasureHuntMap.instance != null ? UI_Window_TreasureHuntMap.instance.selectedTreasureHunt.stopNumber : 0;
	}

	/// <summary>
	/// Start shows the start of the pin's hunt.
	/// </summary>
	public void SetMode(Mode inMode)
	{
		if (inMode == Mode.Start && _treasureHuntCreateBtn != null)
		{
			Setup(_treasureHuntCreateBtn._thDef);
		}
	}
}
