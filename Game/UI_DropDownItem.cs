/*
 * One entry of the drop-down list. Setup sizes it, sets its text, and stores the owning list and
 * its 1-based index. SetSelected switches between the selected and unselected colours and scale. A
 * click only asks the list to center this item. The list's onCenter handler then calls
 * SetSelected, which reports the choice back to the list.
 */
using UnityEngine;
using DG.Tweening;
using FENSANOR.NGUI;
using FENSANOR.Core;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_DropDownItem : ManagedBehaviour
{
	public UILabel label;
	public int index;
	public UISprite spriteBG;
	
	UI_DropDownList dropDownList;
	
    public bool isSelected;

    private Color colorSelected;
    private Color colorLabelSelected;
    private Color colorUnselected;
    private Color colorLabelUnselected;
    public Transform tweenTarget;

    public CoreAudioSource nameGeneratorSelectSound;
	
	public void Setup(int inWidth, string inString, UI_DropDownList homeList, int inIndex, bool localize)
	{
		colorSelected = SharedUtils.SetColor(113f, 255f, 94f);
		colorLabelSelected = SharedUtils.SetColor(255f, 255f, 255f);
		colorUnselected = SharedUtils.SetColor(128f, 128f, 128f);
		colorLabelUnselected = SharedUtils.SetColor(94f, 54f, 23f);

		// The unselected branch never touches dropDownList, so this call works before the list is
		// stored below. SetSelected(true) needs dropDownList, tweenTarget and the colours already
		// set.
		SetSelected(false);

		UIWidget widget = gameObject.GetComponent<UIWidget>();
		if(widget)
		{
			widget.width = inWidth;
		}
	
		if(localize)
		{
			label.text = LocalizationChartData.GetString(inString);
		}
		else
		{
			label.text = inString;
		}
						
		dropDownList = homeList;
		
		index = inIndex;
	}
	
	public void BtnClicked()
	{
		dropDownList.centerOnChild.CenterOn (transform);
	}
	
    public void SetSelected(bool InValue)
    {
        if (InValue)
        {
            spriteBG.color = colorSelected;
            label.color = colorLabelSelected;
            dropDownList.SetSelected(label.text, index);

            //play a sound
            CoreAudioManager.PlayUISound(nameGeneratorSelectSound);

            // apply juice to this item
            label.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);

            // The scale starts at 0.8 and grows to 1.2 in x and y over half a second, leaving z at
            // 1.
            tweenTarget.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.5f).ChangeStartValue(new Vector3(0.8f, 0.8f, 1)).SetEase(GameUIManager.instance.squiggle);
        }
        else
        {
            spriteBG.color = colorUnselected;
            label.color = colorLabelUnselected;
            label.transform.localScale = CoreSharedUtils.One;
        }
    }
}
