/*
 * Unit checks for two text structures. One is TinyXmlReader walking a small document tag by tag.
 * The other is the Trie's exact lookup, prefix search and ranking by weight.
 */
using System.Collections.Generic;
using System.Linq;
using CustomDataStructures;
using Xunit;

namespace Game.Tests.Foundation
{
    public class TextStructureTests
    {
        [Fact]
        public void TinyXmlReaderWalksNestedTagsWithTheirContent()
        {
            var reader = new TinyXmlReader("<root><item id=\"1\">first</item><item>second</item></root>");
            var seen = new List<string>();
            // Read returns false once the closing root tag is reached, and the reader stays on
            // that tag, as the last two asserts confirm.
            while (reader.Read("root"))
            {
                // tagName includes the attributes, so the first item reads as item id="1". Root's
                // content is empty because it holds only child tags.
                if (reader.isOpeningTag) seen.Add(reader.tagName + "=" + reader.content);
            }
            Assert.Equal(new[] { "root=", "item id=\"1\"=first", "item=second" }, seen);
            Assert.Equal("root", reader.tagName);
            Assert.False(reader.isOpeningTag);
        }

        [Fact]
        public void TrieFindsWordsByPrefixAndRanksThemByWeight()
        {
            var trie = new Trie();
            trie.Insert("cats", 5, false);
            trie.Insert("catnip", 9, false);
            trie.Insert("dog", 7, true);

            Assert.Equal("dog", trie.FindWord("dog", trie.root).Word);
            Assert.True(trie.FindWord("dog", trie.root).ChatOnly);
            // A prefix that was never inserted as a word gives null.
            Assert.Null(trie.FindWord("do", trie.root));
            Assert.Equal(new[] { "catnip", "cats" }, trie.FindAllWords("cat", trie.root).Select(w => w.Word).OrderBy(w => w));
            Assert.Equal("catnip", trie.GetBestMatch("ca", trie.root).Word);
            // Ranked by weight, so catnip at 9 comes before cats at 5. dog is left out because it
            // does not start with c.
            Assert.Equal(new[] { "catnip", "cats" }, trie.GetBestMatches("c", trie.root, 5).Select(w => w.Word));
            Assert.Empty(trie.FindAllWords("x", trie.root));

            // A word that longer words already pass through becomes a word, and keeps them below it.
            trie.Insert("cat", 3, false);
            Assert.Equal(new[] { "catnip", "cats", "cat" }, trie.GetBestMatches("ca", trie.root, 5).Select(w => w.Word));
        }
    }
}
