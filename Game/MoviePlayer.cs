using System.Collections;
using UnityEngine;

/// <summary>
/// A movie screen in a level: the HUD puts a button on it (UI_HUD.ExternalMoviePlayer) and a tap
/// plays the movie of its MovieDef full screen. GlobalPlayMovie plays any movie URL the same way;
/// where full-screen playback is unavailable the URL is handed to the system.
/// </summary>
public class MoviePlayer : ManagedBehaviour
{
	[RootSelector("Movie", "MovieChartData")]
	public string movieDefID;
	public float particleScaleMult = 1f;

	public static string LastPlayedURL { get; private set; }

	private static MoviePlayer _instance;

	/// <summary>
	/// The level's movie player; where the level has none, a player of its own is made.
	/// </summary>
	public static MoviePlayer instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("MoviePlayer").AddComponent<MoviePlayer>();
			}
			return _instance;
		}
	}

	public override void UAwake()
	{
		base.UAwake();
		_instance = this;
	}

	public IEnumerator PlayMovie(string inURL)
	{
		return GlobalPlayMovie(inURL);
	}

	public override void MStart()
	{
		base.MStart();
		if (UI_HUD.instance != null)
		{
			UI_HUD.instance.ExternalMoviePlayer(this);
		}
	}

	public void PlayMovie()
	{
		MovieDef def = ChartDataObject<MovieDef, MovieChartData>.GetDefWithDefID(movieDefID, true);
		if (def == null || !def.IsAvailable || string.IsNullOrEmpty(def.url))
		{
			return;
		}
		GCR.instance.StartCoroutine(GlobalPlayMovie(def.url));
	}

	public static IEnumerator GlobalPlayMovie(string inURL)
	{
		if (string.IsNullOrEmpty(inURL))
		{
			yield break;
		}

		LastPlayedURL = inURL;
		// Sound and music pause while the movie plays.
		CoreMessageManager.SendMessage("OnMovieStart");
		yield return null;
		if (!Handheld.PlayFullScreenMovie(inURL))
		{
			Application.OpenURL(inURL);
		}
		CoreMessageManager.SendMessage("OnMovieEnd");
	}
}
