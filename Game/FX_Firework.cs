/*
 * Animates one firework that rises on a tween, bursts into a chosen shape with sound, and is then
 * destroyed or relaunched. OnEnable launches at once or arms a delay timer. Launch resets the
 * visuals and tweens local Y upward, with Explode as the tween's completion callback. Explode
 * swaps the spark for the flash and one shape group, plays that shape's sound and arms a 4–5 s
 * destroy timer, which Update counts down. Awake caches the child particle systems; SetColor
 * recolors them on each reset, and SetLQ thins them at low quality.
 */
using DG.Tweening;
using UnityEngine;

public class FX_Firework : MonoBehaviour
{
  #region Vars

  public enum ETYPE
  {
    GENERIC,
    PAW,
    HEART,
    STAR,
    RANDOM,
    BUNNY,
    ROMANCANDLE,
  }

  public GameObject groupSpark = null;
  public GameObject groupFlash = null;
  [Header("Shapes")]
  public GameObject groupGeneric = null;
  public GameObject groupPaw = null;
  public GameObject groupHeart = null;
  public GameObject groupStar = null;
  public GameObject groupBunny = null;
  public GameObject groupRomanCandle = null;
  public ETYPE type = ETYPE.GENERIC;

  [Header("Audio")]
  public CoreAudioSource genericSound = null;
  public CoreAudioSource pawSound = null;
  public CoreAudioSource heartSound = null;
  public CoreAudioSource starSound = null;
  public CoreAudioSource bunnySound = null;
  public CoreAudioSource romanCandleSound = null;

  [Header("Properties")]
  public bool loop = false;
  public float delay = 0.0f;      //Time delay before firework shoots

  [Header("Height")]
  public float heightMin = 4.0f;
  public float heightMax = 6.0f;

  public Color color = Color.white;
  [Header("Color")]
  public bool randomColor;

  private Transform firework = null;
  /// <summary>
  /// Both timers count down in Update while positive, and a value of 0 means idle.
  /// </summary>
  private float _destroyTimer = 0.0f;
  private float _delayTimer = 0.0f;
  private ParticleSystem[] _particleSystems;

  #endregion

  #region Monobehavior Methods

  private void Awake()
  {
    GetParticleSystems();
  }

  private void OnEnable()
  {
    // A delay of 0 or less launches immediately. For example, a delay of 1.5 launches about 1.5 s
    // after enabling.
    if (delay <= 0.0f)
      Launch();
    else
      _delayTimer = delay;
  }

  private void OnDisable()
  {
    // Hides all groups and drops the firework back to local Y 0, so a re-enable starts from the
    // ground.
    Reset();
  }

  /// <summary>
  /// Destroys the gameObject if it has a timer. Call Launch if it is in loop mode.
  /// </summary>
  private void Update()
  {
    if (_destroyTimer > 0.0f)
    {
      _destroyTimer -= Time.deltaTime;
      if (_destroyTimer <= 0)
      {
        // In loop mode the same object relaunches instead of being destroyed, repeating rise and
        // burst until it is disabled.
        if (!loop)
          Destroy();
        else
          Launch();
      }
    }

    //Handles delay to start firework
    if (_delayTimer > 0.0f)
    {
      _delayTimer -= Time.deltaTime;
      if (_delayTimer <= 0.0f)
      {
        Launch();
      }
    }
  }

  #endregion

  #region Fireworks FX Manipulation

  /// <summary>
  /// Explodes this firework.
  /// </summary>
  private void Explode()
  {
    //Initialize timer to destroy gameObject
    _destroyTimer = Random.Range(4.0f, 5.0f);

    SharedUtils.SetActiveUI(groupSpark, false);
    SharedUtils.SetActiveUI(groupFlash, true);

    var typeToUse = type;
    // RANDOM is resolved to a concrete type on each explosion, so a looping random firework can
    // change shape on every burst.
    if (type == ETYPE.RANDOM)
      typeToUse = SelectRandomType();

    SharedUtils.SetActiveUI(groupPaw, typeToUse == ETYPE.PAW);
    SharedUtils.SetActiveUI(groupHeart, typeToUse == ETYPE.HEART);
    SharedUtils.SetActiveUI(groupStar, typeToUse == ETYPE.STAR);
    SharedUtils.SetActiveUI(groupGeneric, typeToUse == ETYPE.GENERIC);
    SharedUtils.SetActiveUI(groupBunny, typeToUse == ETYPE.BUNNY);
    SharedUtils.SetActiveUI(groupRomanCandle, typeToUse == ETYPE.ROMANCANDLE);

    PlaySound(typeToUse);
  }

  /// <summary>
  /// Launches the Firework.
  /// </summary>
  private void Launch()
  {
    //Reset the current firework effect
    Reset();

    //Initialize Timers
    var timer = Random.Range(1.5f, 2.5f);
    var height = Random.Range(heightMin, heightMax);

    SharedUtils.SetActiveUI(groupSpark, true);
    // Moves from local Y 0, set by Reset, up to the random height. For example, height 5 over 2 s
    // with OutQuad slows to a stop at the top, and then Explode runs.
    gameObject.transform.DOLocalMoveY(height, timer).SetEase(Ease.OutQuad).OnComplete(Explode);
  }

  /// <summary>
  /// Destroys this firework. This gets called at the end of the destroyTimer.
  /// </summary>
  private void Destroy()
  {
    // The private Destroy method hides Object.Destroy here, so the call is qualified with
    // GameObject.
    GameObject.Destroy(gameObject);
  }

  #endregion

  #region Helper Methods

  /// <summary>
  /// Hides the all.
  /// </summary>
  private void HideAll()
  {
    SharedUtils.SetActiveUI(groupGeneric, false);
    SharedUtils.SetActiveUI(groupPaw, false);
    SharedUtils.SetActiveUI(groupSpark, false);
    SharedUtils.SetActiveUI(groupFlash, false);
    SharedUtils.SetActiveUI(groupHeart, false);
    SharedUtils.SetActiveUI(groupStar, false);
    SharedUtils.SetActiveUI(groupBunny, false);
    SharedUtils.SetActiveUI(groupRomanCandle, false);
  }

  /// <summary>
  /// Sets the color.
  /// </summary>
  private void SetColor()
  {
    if (_particleSystems != null && _particleSystems.Length > 0)
    {
      for (int i = 0; i < _particleSystems.Length; i++)
      {
        // With randomColor, each particle system gets its own random HSV color, so one firework
        // can show several colors.
        if (randomColor)
          _particleSystems[i].SetStartColor(Random.ColorHSV());
        else
          _particleSystems[i].SetStartColor(color);
      }
    }
  }

  /// <summary>
  /// Resets this instance.
  /// </summary>
  private void Reset()
  {
    HideAll();
    // Only Y is reset; x and z keep their current local values.
    gameObject.transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
    SetColor();
  }

  /// <summary>
  /// Sets all ParticleSystems in gameObject as a private array.
  /// </summary>
  private void GetParticleSystems()
  {
    _particleSystems = null;
    _particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();

    if (_particleSystems == null) return;

    // Low quality is applied once, from Awake, to the cached systems.
    if (GlobalSettingsManager.instance != null && GlobalSettingsManager.instance.quality <= GlobalSettingsData.AssetQuality.Low)
      SetLQ();
  }

  /// <summary>
  /// Selects a random type.
  /// </summary>
  /// <returns></returns>
  private ETYPE SelectRandomType()
  {
    // Integer Random.Range excludes the upper bound, so 0 to 5 map to the six concrete types with
    // equal odds, and RANDOM itself is never returned.
    int rand = Random.Range(0, 6);
    switch (rand)
    {
      case 0:
        return ETYPE.PAW;
      case 1:
        return ETYPE.HEART;
      case 2:
        return ETYPE.STAR;
      case 3:
      default:
        return ETYPE.GENERIC;
      case 4:
        return ETYPE.BUNNY;
      case 5:
        return ETYPE.ROMANCANDLE;
    }
  }

  /// <summary>
  /// Sets the level of detail.
  /// </summary>
  private void SetLQ()
  {
    if (_particleSystems != null)
    {
      for (int i = 0; i < _particleSystems.Length; i++)
      {
        // Cuts the emission rate to 30%, so a rate of 100 becomes 30.
        float originalEmission = _particleSystems[i].GetEmissionRate();
        _particleSystems[i].SetEmissionRate(originalEmission * 0.3f);

        ParticleSystem.Burst[] originalBurstCount = new ParticleSystem.Burst[1];
        _particleSystems[i].emission.GetBursts(originalBurstCount);
        ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];

        if (originalBurstCount.Length > 0)
        {
          // The new single burst gets 30% of the first burst's max as both its min and max,
          // rounded by Convert.ToInt16. For example, a maxCount of 50 gives 15.
          short burstCount = System.Convert.ToInt16(originalBurstCount[0].maxCount * 0.3f);
          bursts[0].maxCount = burstCount;
          bursts[0].minCount = burstCount;

          _particleSystems[i].emission.SetBursts(bursts);
        }
      }
    }
  }

  /// <summary>
  /// Plays the sound.
  /// </summary>
  /// <param name="type">Type.</param>
  private void PlaySound(ETYPE type)
  {
    switch (type)
    {
      case ETYPE.BUNNY:
        PlaySound(bunnySound);
        break;
      case ETYPE.GENERIC:
        PlaySound(genericSound);
        break;
      case ETYPE.HEART:
        PlaySound(heartSound);
        break;
      case ETYPE.PAW:
        PlaySound(pawSound);
        break;
      case ETYPE.ROMANCANDLE:
        PlaySound(romanCandleSound);
        break;
      case ETYPE.STAR:
        PlaySound(starSound);
        break;
    }
  }

  private void PlaySound(CoreAudioSource src)
  {
    // A shape group with no sound assigned plays nothing.
    if (src == null) return;

    src.Play();
  }

  #endregion
}
