using System.Collections.Generic;
using System.Linq;
using MiniGames.MadLibs;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rules of the minigames D–O on plain values: MadLibs' story slots.
	/// </summary>
	public class Games2RuleTests
	{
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
