using System.Collections.Generic;
using System.Linq;
using MiniGames.MadLibs;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rules of the minigames D–O that run without the game's root: DogJump's launcher (the
	/// prototype's whole round), MadLibs' story slots.
	/// </summary>
	public class Games2RuleTests
	{
		#region DogJump

		private static void Tap(Vector3 inDown, Vector3 inUp)
		{
			Input.SetMouse(inDown, 0, true);
			Player.Step();
			Input.SetMouse(inUp, 0, false);
			Player.Step();
		}

		[Fact]
		public void DogJumpEachPressChargesTheJumpAndAnUpSwipeLaunchesIt()
		{
			Player.Reset();
			Input.Reset();
			GameObject pet = new GameObject("pet");
			pet.SetActive(false);
			DogJumpReset reset = new GameObject("reset").AddComponent<DogJumpReset>();
			reset.pet = pet;
			DogJumpLauncher launcher = new GameObject("launcher").AddComponent<DogJumpLauncher>();
			launcher.newPet = reset;
			launcher.dogSpeed = 60f;
			launcher.dogLaunchHeight = 1f;
			Player.Step();
			Transform dog = reset.dogPrefab;
			Assert.NotNull(dog);

			// Two taps charge 2 each; a sideways swipe does not launch.
			Tap(new Vector3(100, 100, 0), new Vector3(100, 100, 0));
			Tap(new Vector3(100, 100, 0), new Vector3(300, 110, 0));
			Assert.Equal(4f, launcher.dogEnergyFinal);
			Player.Step();
			Assert.Equal(0f, dog.position.x);

			// The third press charges to 6 and swipes up: the dog flies 6 × 5 = 30 to the right,
			// rising over the first half and landing 0.7 below its start.
			Tap(new Vector3(100, 100, 0), new Vector3(110, 300, 0));
			Assert.Equal(6f, launcher.dogEnergyFinal);
			Player.RunUntil(() => dog.position.x >= 10f, 600);
			Assert.True(dog.position.y > 0f);
			Player.RunUntil(() => dog.position.x >= 30f, 600);
			Assert.Equal(30f, dog.position.x, 3);
			Assert.Equal(-0.7f, dog.position.y, 3);
		}

		#endregion

		#region MadLibs

		private static MadLibsWordOption Word(string inCategories, params string[] inTagAndLocIDs)
		{
			MadLibsWordOptionDef def = new MadLibsWordOptionDef();
			def.categories = inCategories.Split('|').ToList();
			def.tags = new List<string>();
			def.localizationDefIDs = new List<string>();
			for (int i = 0; i < inTagAndLocIDs.Length; i += 2)
			{
				def.tags.Add(inTagAndLocIDs[i]);
				def.localizationDefIDs.Add(inTagAndLocIDs[i + 1]);
			}
			return new MadLibsWordOption(def);
		}

		[Fact]
		public void MadLibsOneChoiceFillsEverySlotOfTheSameIDInThatSlotsForm()
		{
			MadLibsWordOption cat = Word("animal", "single", "L_cat", "plural", "L_cats");
			MadLibsWordOption dog = Word("animal|pet", "single", "L_dog");
			MadLibsWordOption run = Word("action", "single", "L_run", "ing", "L_running");
			MadLibsStoryDef story = new MadLibsStoryDef();
			story.localizationDefID = "L_story";
			story.slotIDs = new List<string> { "A", "B", "A" };
			story.slotCategories = new List<string> { "animal", "action", "animal" };
			story.slotTags = new List<string> { "single", "ing", "plural" };
			story.slotInstructionLocalizationDefIDs = new List<string> { "i1", "i2", "i3" };
			MadLibsStory madLib = new MadLibsStory(story, new List<MadLibsWordOption> { cat, dog, run });

			// Slot A offers both animals; the plural slot A only the cat (the dog has no plural).
			Assert.Equal("A", madLib.NextEmptySlot.ID);
			Assert.Equal(2, madLib.NextEmptySlot.WordOptions.Count);

			madLib.SetChoiceForNextEmptySlot(cat);
			Assert.False(madLib.AllSlotsFilled);
			Assert.Equal("B", madLib.NextEmptySlot.ID);

			// A slot with fewer words than asked for repeats its last word.
			List<MadLibsWordOption> offered = madLib.NextEmptySlot.GetWordOptions(3);
			Assert.Equal(new[] { run, run, run }, offered);

			madLib.SetChoiceForNextEmptySlot(run);
			Assert.True(madLib.AllSlotsFilled);
			Assert.Null(madLib.NextEmptySlot);
			Assert.Equal(new[] { "L_cat", "L_running", "L_cats" }, madLib.GetSlotChoices());
			Assert.Equal("-1", dog.GetWordVariant("plural"));
		}

		#endregion
	}
}
