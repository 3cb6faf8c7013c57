/*
 * MStart loads the item's chart definition by itemID and hides the revealed group. The first time
 * the item is photographed, OnItemPhotographed sets the definition's user-variable bit and queues
 * a fact window, then fills in that window once it exists. Reveal is a coroutine that shows the
 * group for one play of itemAnim.
 */
using UnityEngine;
using System.Collections;

public class JourneybookItem : ManagedBehaviour
{
    public Renderer targetRenderer { get { return _renderer; } }
	public GameObject groupRevealed;       // the GameObject that will become active when the JourneybookItem is revealed
	public Animation itemAnim;             // the animation of the JourneybookItem
	
    [SerializeField] private Renderer   _renderer;

	[RootSelector("JourneybookItem", "JourneyBookItemChartData", false, false)]
	public string itemID;

	private JourneyBookItemDef _itemDef;
	private bool _isRevealed;
	private bool _isInCameraView;
	
    public bool IsRevealed
    {
        get { return _isRevealed; }
    }
	
    public override void MStart()
    {
        // _itemDef may end up null, and then ItemNotFound is false and photographing does nothing.
        _itemDef = ChartDataObject<JourneyBookItemDef, JourneyBookItemChartData>.GetDefWithDefID(itemID, true);

		groupRevealed.SetActive(false);
    }
	
	public IEnumerator Reveal()
	{
		groupRevealed.SetActive(true);
		_isRevealed = true;
		
		itemAnim.Play();
		// The caller must start this as a coroutine. The group stays visible only for the clip's
		// length.
		yield return new WaitForSeconds(itemAnim.clip.length);
		
		_isRevealed = false;
		groupRevealed.SetActive(false);
	}
	
	public bool IsInCameraView 
	{
		get { return _isInCameraView; }
		set 
		{
			// The highlight is toggled only when the value actually changes, not on repeated sets.
			if (value && !_isInCameraView)
			{
				ToggleHighlightEffect(true);
			}
			else if (!value && _isInCameraView)
			{
				ToggleHighlightEffect(false);
			}
			
			_isInCameraView = value;
		}
	}
	
	public void OnItemPhotographed()
	{
		if (ItemNotFound())
		{
			UserInfo.Me.SetUserVar(_itemDef.userVarID, _itemDef.userVarBit, true);
			AJPWWindowManager.QueuePopup("UI_Window_JourneybookFact");
			GCR.instance.StartCoroutine(SetupFactWindowRoutine());
		}
	}
	
	public bool ItemNotFound()
	{
		// True only when a definition exists and its bit is not yet set, so later photos do not
		// queue the window again.
		return _itemDef != null && !UserInfo.Me.GetUserVarBit(_itemDef.userVarID, _itemDef.userVarBit);
	}
	
    private IEnumerator SetupFactWindowRoutine()
    {
        UI_Window_JourneybookFact factWindow = AJPWWindowManager.GetWindow("UI_Window_JourneybookFact") as UI_Window_JourneybookFact;

        // Polls once per frame until the queued popup has been created, then passes it the
        // definition.
        while (factWindow == null)
        {
            yield return null;
            factWindow = AJPWWindowManager.GetWindow("UI_Window_JourneybookFact") as UI_Window_JourneybookFact;
        }

        factWindow.Setup(_itemDef);
    }

	private void ToggleHighlightEffect(bool On)
	{
	}
}
