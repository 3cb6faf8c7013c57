using System.Reflection;
using DG.Tweening;
using MiniGames.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Outside
{
	/// <summary>
	/// The DGTweening part's callback extensions on running tweens, and MiniGames routines that finish
	/// through a tween's callbacks.
	/// </summary>
	public class TweenCallbackTests
	{
		private static float _value;

		private static Tweener NewTween(float inDuration = 0.1f)
		{
			_value = 0f;
			return DOTween.To(() => _value, x => _value = x, 1f, inDuration);
		}

		[Fact]
		public void AddedCallbacksRunOncePerAddAndRemovedOnesNoLonger()
		{
			Player.Reset();
			int completes = 0, steps = 0, starts = 0, kills = 0;
			TweenCallback complete = () => completes++;
			TweenCallback step = () => steps++;
			TweenCallback start = () => starts++;
			TweenCallback kill = () => kills++;

			Tweener t = NewTween().SetLoops(2)
				.AddOnComplete(complete).AddOnComplete(complete)
				.AddOnStepComplete(step).AddOnStepComplete(step).RemoveOnStepComplete(step)
				.AddOnStart(start).RemoveOnStart(start)
				.AddOnKill(kill);
			Player.RunSeconds(0.5f);

			Assert.Equal(1f, _value);
			Assert.Equal(2, completes);
			Assert.Equal(2, steps);
			Assert.Equal(0, starts);
			Assert.Equal(1, kills);
			Assert.False(t.IsActive());
		}

		[Fact]
		public void KilledOrNullTweensPassThroughUnchanged()
		{
			Player.Reset();
			int calls = 0;
			TweenCallback cb = () => calls++;
			Tweener t = NewTween();
			t.Kill();
			Assert.Same(t, t.AddOnComplete(cb).AddOnKill(cb).AddOnUpdate(cb));
			Assert.Null(t.onComplete);
			Tweener none = null;
			Assert.Null(none.AddOnComplete(cb).RemoveOnComplete(cb));
			Player.RunSeconds(0.3f);
			Assert.Equal(0, calls);
		}

		/// <summary>
		/// A minigame UI group opens and closes with the scene's tween of its id: the group hooks
		/// the tween's step completion (DGTweening's AddOnStepComplete) and is open once it ends, closed
		/// once the tween has played back to its start.
		/// </summary>
		[Fact]
		public void MiniGameGroupOpensAndClosesWhenItsTweenEnds()
		{
			Player.Reset();
			NewTween(0.3f).SetId("tween-test-group").SetAutoKill(false).Pause();
			GameObject go = new GameObject("group");
			go.SetActive(false);
			MGUIGroup group = go.AddComponent<MGUIGroup>();
			typeof(MGUIGroup).GetField("_openTweenID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(group, "tween-test-group");
			typeof(MGUIGroup).GetField("_closeTweenID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(group, "");
			go.SetActive(true);
			Assert.False(go.activeSelf);

			group.Open();
			Assert.True(group.IsOpening);
			Player.RunSeconds(0.15f);
			Assert.False(group.IsOpen);
			Player.RunSeconds(0.25f);
			Assert.True(group.IsOpen);
			Assert.Equal(1f, _value);

			group.Close();
			Player.RunSeconds(0.15f);
			Assert.True(go.activeSelf);
			Player.RunSeconds(0.25f);
			Assert.False(go.activeSelf);
			Assert.False(group.IsClosing);
			Assert.Equal(0f, _value);
		}

		/// <summary>
		/// The chat window's category label moves to the chosen category button and swaps its
		/// text only when its squash tween completes (OnComplete), while the text is flat.
		/// </summary>
		[Fact]
		public void ChatCategoryLabelTakesTheNewTextWhenTheSquashCompletes()
		{
			Player.Reset();
			GameObject go = new GameObject("categoryLabel");
			go.SetActive(false);
			UI_BubbleChatCategoryLabel category = go.AddComponent<UI_BubbleChatCategoryLabel>();
			UILabel label = new GameObject("label").AddComponent<UILabel>();
			label.transform.SetParent(go.transform, false);
			typeof(UI_BubbleChatCategoryLabel).GetField("_labelCat", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(category, label);
			UI_Btn_ChatBubble02 hats = new GameObject("hats").AddComponent<UI_Btn_ChatBubble02>();
			hats.buttonText = "Hats";
			UI_Btn_ChatBubble02 shoes = new GameObject("shoes").AddComponent<UI_Btn_ChatBubble02>();
			shoes.buttonText = "Shoes";
			shoes.transform.position = new Vector3(5f, 0f, 0f);

			category.OnFilterCategory(hats);
			Assert.True(go.activeSelf);
			Assert.Equal("Hats", label.text);
			Player.RunSeconds(0.3f);

			category.OnFilterCategory(shoes);
			Player.RunSeconds(0.1f);
			Assert.Equal("Hats", label.text);
			Player.RunSeconds(0.1f);
			Assert.Equal("Shoes", label.text);
			Player.RunSeconds(0.3f);
			Assert.Equal(1f, label.transform.localScale.y, 3);
			Assert.Equal(5f, go.transform.position.x, 3);
		}
	}
}
