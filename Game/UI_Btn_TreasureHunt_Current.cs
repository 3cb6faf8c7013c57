/*
 * Shows the player's current treasure hunt as a map pin. Setup stores the definition, starts a
 * bundle load of the pin texture on GCR.instance, and copies the avatar texture into the finished
 * view 0.2 seconds later. MarkComplete switches between the completed and in-progress colours and
 * groups. A click asks the map window to select this pin's stopNumber, and MUpdate keeps a cached
 * reference to that window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_TreasureHunt_Current : ManagedBehaviour
{
	public UITexture textureAvatar;

	public UITexture textureAvatarFinished;
	public UITexture textureTreasureHunt;

	public GameObject groupComplete;
	public GameObject groupCompleteOff;
	public int stopNumber;

	public UILabel labelTimeLeft;
    public UISprite spriteLabelBG;

    public GameObject groupVisibility;

    public TreasureHuntDef _jDef;

    public UIButton buttonFinish;
    public UIButton buttonCurrent;

    private UI_Window_TreasureHuntMap jm;

    public void OnAwake()
    {
        SharedUtils.SetActiveUI(groupVisibility, false);
    }

    public void BtnClicked()
    {
        jm = WindowManager.GetWindow("UI_Window_TreasureHuntMap") as UI_Window_TreasureHuntMap;
       
        // Requires the map window to be registered with WindowManager; otherwise jm is null and
        // the call throws.
        jm.UpdateToSelectedTreasureHunt(stopNumber);
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (jm == null && jm != WindowManager.GetWindow("UI_Window_TreasureHuntMap"))
        {
            jm = WindowManager.GetWindow("UI_Window_TreasureHuntMap") as UI_Window_TreasureHuntMap;
        }
    }

	public void MarkComplete(bool inBool)
	{

		// Completed pins get new colours, the text from localization entry 2570, and a fresh
		// texture copy. In-progress pins only change colour and keep the current label text.
		if (inBool)
		{
            spriteLabelBG.color = SharedUtils.SetColor(113, 255, 94);
            labelTimeLeft.color = SharedUtils.SetColor(73, 108, 38);
            labelTimeLeft.text = LocalizationChartData.GetString("2570");

            CopyTexture();
		}
		else
		{
            spriteLabelBG.color = SharedUtils.SetColor(255, 212, 146);
            labelTimeLeft.color = SharedUtils.SetColor(103, 69, 38);
		}

        SharedUtils.SetActiveUI(groupComplete, inBool);
		SharedUtils.SetActiveUI(groupCompleteOff, !inBool);
    }

    public void Setup(TreasureHuntDef jDef)
    {
        _jDef = jDef;


        if (!string.IsNullOrEmpty(jDef.animationPathBundleIDs[0]))
        {
            GCR.instance.StartCoroutine(DownloadTreasureHuntPinIcon(jDef.animationPathBundleIDs[0]));            
        }

        // Invoked by name after 0.2 seconds, giving the avatar texture time to be assigned first.
        Invoke("CopyTexture", 0.2f);
    }

    void CopyTexture ()
    {
        // Copies only a non-null texture, so the finished view keeps its previous image otherwise.
        if (textureAvatar.mainTexture != null)
        {
            textureAvatarFinished.mainTexture = textureAvatar.mainTexture;
        }

    }

    IEnumerator DownloadTreasureHuntPinIcon(string path)
    {
        Texture texture = null;

        float textureScale = (float)2;

        yield return GCR.instance.StartCoroutine(BundleManager2.instance.LoadBundledAsset(path, delegate(Texture asset)
        {
            texture = asset;
        }, BundleLoadType.LoadAsset, BundleQueue.UI, QualityLevel.Default));

        if (texture != null)
        {
            SharedUtils.SetActive(textureTreasureHunt.gameObject, false);
            SharedUtils.SetActive(textureTreasureHunt.gameObject, true);

            textureTreasureHunt.mainTexture = texture;
            textureTreasureHunt.MakePixelPerfect();
            // Doubles the pixel-perfect size. For example, a 50x30 texture becomes a 100x60
            // widget.
            int newHeight = Mathf.RoundToInt(texture.height * textureScale);
            int newWidth = Mathf.RoundToInt(texture.width * textureScale);
            textureTreasureHunt.height = newHeight;
            textureTreasureHunt.width = newWidth;
        }

        // The box is sized to the current widget and centred at half its height, so it spans from
        // the origin upward. It is added whether or not the load succeeded.
        BoxCollider collider = buttonFinish.gameObject.AddComponent<BoxCollider>();
        Vector3 size = new Vector3(textureTreasureHunt.width, textureTreasureHunt.height, 1);
        Vector3 center = new Vector3(0, textureTreasureHunt.height * 0.5f, 0);

        collider.size = size;
        collider.center = center;
    }
}
