/*
 * Shows a pack crest on whichever RawImage or UITexture sits on the same object, preferring the
 * RawImage when both exist. Refresh or RefreshWithActorInfo stop any running refresh and, when an
 * actor is set, start a coroutine that hides the image and resolves the crest info, either from
 * PackManager or from the user's current crest. For a pack member it then creates the shared
 * material on first use, shows the image again and starts SetCrestWithInfo. SetCrestWithInfo
 * resolves the definitions by ID, loads each texture through ObjectCacheManager one after another,
 * and writes textures, colours and icon scale into that material.
 */
using System.Collections;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_CrestImage : ManagedBehaviour
{
	/// <summary>
	/// Actor whose pack decides the crest; while null, RefreshCrestImage only stops the running
	/// refresh.
	/// </summary>
	private ActorInfo _actorInfo;
	/// <summary>
	/// Created once on the first refresh that reaches a pack member and kept for later refreshes;
	/// SetCrestWithInfo writes every texture and colour into it.
	/// </summary>
	private Material _material;
	private UnityEngine.UI.RawImage _crestRawImage;
	private UITexture _crestUITexture;

	/// <summary>
	/// Handle of the running refresh, kept so a new refresh can stop the earlier one before
	/// starting its own.
	/// </summary>
	private Coroutine _refreshCrestImageCoroutine;

	public void Refresh()
	{
		RefreshCrestImage();
	}

	public void RefreshWithActorInfo(ActorInfo inActorInfo)
	{
		_actorInfo = inActorInfo;
		RefreshCrestImage();
	}

	/// <summary>
	/// Looks the RawImage up on first access and caches it; when none exists the field stays null,
	/// so the lookup repeats on each access.
	/// </summary>
	public UnityEngine.UI.RawImage CrestRawImage
	{
		get
		{
			if (_crestRawImage == null)
			{
				_crestRawImage = GetComponent<UnityEngine.UI.RawImage>();
				if (_crestRawImage == null)
				{

				}
			}
			return _crestRawImage;
		}
	}

	/// <summary>
	/// Same lazy lookup as CrestRawImage; it is used only when no RawImage is found.
	/// </summary>
	public UITexture CrestUITexture
	{
		get
		{
			if (_crestUITexture == null)
			{
				_crestUITexture = GetComponent<UITexture>();
				if (_crestUITexture == null)
				{
					
				}
			}
			return _crestUITexture;
		}
	}

	/// <summary>
	/// Reads the stored actor; it is reached only after RefreshCrestImage has checked that
	/// _actorInfo is set.
	/// </summary>
	private bool IsPackMember
	{
		get
		{
			return _actorInfo.userInfo.IsInPack;
		}
	}

	private void RefreshCrestImage()
	{
		if (_refreshCrestImageCoroutine != null)
		{
			GCR.instance.StopCoroutine(_refreshCrestImageCoroutine);
			_refreshCrestImageCoroutine = null;
		}

		if (_actorInfo == null)
		{
			return;
		}

		_refreshCrestImageCoroutine = GCR.instance.StartCoroutine(RefreshCrestImageEnumerator());
	}

	private IEnumerator RefreshCrestImageEnumerator()
	{
		// Hidden while the crest info is resolved; a non-member's image stays hidden because the
		// coroutine ends before re-enabling it.
		if (CrestRawImage != null)
		{
			CrestRawImage.enabled = false;
		}
		else if (CrestUITexture != null)
		{
			CrestUITexture.enabled = false;
		}

		// A default crest info is kept when nothing fills it, for example when the pack lookup
		// returns invalid pack info.
		PackCrestInfo crestInfoToSet = new PackCrestInfo();
		if (IsPackMember)
		{
			if (_actorInfo.userInfo.packMemberInfo != null)
			{
				bool isFinished = false;
				// The callback sets isFinished, and the loop below yields one frame at a time
				// until it does, so the answer may arrive at once or later. Crest info is copied
				// only from valid pack info.
				SingletonManagerBase<PackManager>.instance.GetPackInfo(_actorInfo.userInfo.packMemberInfo.packId, (packInfo) =>
					{
						if (packInfo.IsValid)
						{
							crestInfoToSet = packInfo.crestInfo;
						}
						isFinished = true;
					});

				while (!isFinished)
				{
					yield return null;
				}
			}
			else if (_actorInfo.userInfo.CurrentPackCrestInfo != null)
			{
				// Used when the user has no pack member info but does carry a current crest.
				PackCrestInfo c = _actorInfo.userInfo.CurrentPackCrestInfo.Value;
				crestInfoToSet = c;
			}
		}

		// Non-members leave here with the image hidden and no material assigned.
		if (!IsPackMember)
		{
			yield break;
		}

		// The material is made once and assigned to whichever component exists.
		if (_material == null)
		{
			_material = new Material(Shader.Find("Animal Jam Mobile/Pack Crest Sprite"));
			if (CrestRawImage != null)
			{
				CrestRawImage.material = _material;
			}
			else if (CrestUITexture != null)
			{
				CrestUITexture.material = _material;
			}
		}

		if (CrestRawImage != null)
		{
			CrestRawImage.enabled = true;
		}
		else if (CrestUITexture)
		{
			CrestUITexture.enabled = true;
		}

		// The texture loads run as a separate coroutine on LCR.instance, so stopping
		// _refreshCrestImageCoroutine does not stop loads already started.
		LCR.instance.StartCoroutine(SetCrestWithInfo(crestInfoToSet));
	}

	/// <summary>
	/// Applies the given crest info directly, skipping the pack lookup; it relies on a refresh
	/// having already created _material.
	/// </summary>
	public void UpdateTextureWithCrestInfo(PackCrestInfo inInfo)
	{
		LCR.instance.StartCoroutine(SetCrestWithInfo(inInfo));
	}

	/// <summary>
	/// Resolves all nine definitions first, then loads the shape, shape pattern, icon and icon
	/// pattern textures in that order, each awaited before the next. The shape texture goes on the
	/// component; the others go into material slots, and a missing definition leaves its slot null.
	/// </summary>
	public IEnumerator SetCrestWithInfo(PackCrestInfo inInfo)
	{
		PackCrestShapeDef crestShapeDef = null;
		ColorDef crestShapeColorDef = null;
		PackCrestPatternDef crestShapePatternDef = null;
		ColorDef crestShapePatternColor1Def = null;
		ColorDef crestShapePatternColor2Def = null;

		PackCrestIconDef crestIconDef = null;
		PackCrestPatternDef crestIconPatternDef = null;
		ColorDef crestIconPatternColor1Def = null;
		ColorDef crestIconPatternColor2Def = null;

		crestShapeDef = PackCrestShapeChartData.GetDefWithDefID(inInfo.shapeDefId, true);
		crestShapeColorDef = ColorChartData.GetDefWithDefID(inInfo.shapeColorDefId, true);
		crestShapePatternDef = PackCrestPatternChartData.GetDefWithDefID(inInfo.shapePatternDefId, true);
		crestShapePatternColor1Def = ColorChartData.GetDefWithDefID(inInfo.shapePatternColor1DefId, true);
		crestShapePatternColor2Def = ColorChartData.GetDefWithDefID(inInfo.shapePatternColor2DefId, true);

		crestIconDef = PackCrestIconChartData.GetDefWithDefID(inInfo.iconDefId, true);
		crestIconPatternDef = PackCrestPatternChartData.GetDefWithDefID(inInfo.iconPatternDefId, true);
		crestIconPatternColor1Def = ColorChartData.GetDefWithDefID(inInfo.iconPatternColor1DefId, true);
		crestIconPatternColor2Def = ColorChartData.GetDefWithDefID(inInfo.iconPatternColor2DefId, true);

		Texture2D loadedShapeTexture = null;
		if (crestShapeDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				crestShapeDef.fullBundleID,
				gameObject,
				BundleLoadType.LoadAsset,
				BundleQueue.UI,
				(loaded) =>
				{
					loadedShapeTexture = loaded;
				}
				));

			// After each awaited load, the method stops if no material exists.
			if (_material == null)
			{
				yield break;
			}

			if (crestShapeColorDef != null && _material != null)
			{
				_material.SetColor("_ShapeColor", crestShapeColorDef.primaryColor);				
			}
		}

		// The shape texture is set even when null, which clears the previous crest's shape.
		if (CrestRawImage != null)
		{
			CrestRawImage.texture = loadedShapeTexture;
		}
		else if (CrestUITexture != null)
		{
			CrestUITexture.mainTexture = loadedShapeTexture;
			CrestUITexture.Update();
		}

		Texture2D loadedShapePatternTexture = null;
		if (crestShapePatternDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				crestShapePatternDef.fullBundleID,
				gameObject,
				BundleLoadType.LoadAsset,
				BundleQueue.UI,
				(loaded) =>
				{
					loadedShapePatternTexture = loaded;
				}
				));

			if (_material == null)
			{
				yield break;
			}

			if (crestShapePatternColor1Def != null)
			{
				_material.SetColor("_ShapePatternColor1", crestShapePatternColor1Def.primaryColor);				
			}

			if (crestShapePatternColor2Def != null)
			{
				_material.SetColor("_ShapePatternColor2", crestShapePatternColor2Def.primaryColor);				
			}
		}
		_material.SetTexture("_ShapePatternTex", loadedShapePatternTexture);

		Texture2D loadedIconTexture = null;
		if (crestIconDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				crestIconDef.fullBundleID,
				gameObject,
				BundleLoadType.LoadAsset,
				BundleQueue.UI,
				(loaded) =>
				{
					loadedIconTexture = loaded;
				}
				));

			if (_material == null)
			{
				yield break;
			}
		}
		_material.SetTexture("_IconTex", loadedIconTexture);

		Texture2D loadedIconPatternTexture = null;
		if (crestIconPatternDef != null)
		{
			yield return GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>(
				crestIconPatternDef.fullBundleID,
				gameObject,
				BundleLoadType.LoadAsset,
				BundleQueue.UI,
				(loaded) =>
				{
					loadedIconPatternTexture = loaded;
				}
				));

			if (_material == null)
			{
				yield break;
			}

			if (crestIconPatternColor1Def != null)
			{
				_material.SetColor("_IconPatternColor1", crestIconPatternColor1Def.primaryColor);				
			}

			if (crestIconPatternColor2Def != null)
			{
				_material.SetColor("_IconPatternColor2", crestIconPatternColor2Def.primaryColor);				
			}
		}
		_material.SetTexture("_IconPatternTex", loadedIconPatternTexture);

		if (crestShapeDef != null)
		{
			// Icon scale comes from the shape definition and stays unchanged when there is no
			// shape.
			_material.SetFloat("_IconScale", crestShapeDef.iconScale);
		}
	}
}
