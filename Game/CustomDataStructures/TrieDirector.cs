/*
 * Stores words with weights in a character trie and answers prefix queries over it. Insert walks
 * or creates one TrieNode per character, and the node for a word's last character is a TrieWord,
 * which is itself a TrieNode, so longer words continue below it. FindWord follows a whole string
 * to an exact word. FindAllWords, GetBestMatch and GetBestMatches first use GetLastCharNodeOfWord
 * to reach the node of a prefix, then recurse through its descendants to collect words or keep the
 * heaviest. Queries take their start node as an argument, normally root. PrintTrie writes an
 * indented dump of the tree.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using CustomDataStructures;

namespace CustomDataStructures
{
    /// <summary>
    /// One trie position; outgoing edges are keyed by the next character, so a node has at most one
    /// child per character.
    /// </summary>
    public class TrieNode
    {
        /// <summary>
        /// Public so Insert can hand a whole child map over to a replacement word node.
        /// </summary>
        public Dictionary<char, TrieNode> nextNodes;

        public TrieNode()
        {
            nextNodes = new Dictionary<char, TrieNode>();
        }

        public bool Contains(char c)
        {
            return nextNodes.ContainsKey(c);
        }

        /// <summary>
        /// Returns null instead of throwing when c has no edge; the walks in Trie use that null to
        /// detect a missing path.
        /// </summary>
        public TrieNode GetChild(char c)
        {
            TrieNode child;
            if (nextNodes.TryGetValue(c, out child))
            {
                return child;
            }

            return null;
        }
    }

    /// <summary>
    /// Word end carrying the full word text and its ranking data; because it inherits nextNodes,
    /// words that extend this one hang below it.
    /// </summary>
    public class TrieWord : TrieNode, System.IComparable<TrieWord>
    {
        private string _word;
        private float _weight;
        private bool _chatOnly;

        public TrieWord(string word, float weight, bool chatOnly)
        {
            _word = word;
            _weight = weight;
            _chatOnly = chatOnly;
        }

        public string Word
        {
            get { return _word; }
        }
        public float Weight
        {
            get { return _weight; }
        }
        public bool ChatOnly
        {
            get { return _chatOnly; }
        }
        /// <summary>
        /// Orders by Weight ascending, which GetBestMatches sorts with before reversing to get
        /// heaviest first.
        /// </summary>
        public int CompareTo(TrieWord otherWord)
        {
            return this.Weight.CompareTo(otherWord.Weight);
        }
    }

    public class Trie
    {
        /// <summary>
        /// Holds no character itself; the first character of every stored word is a key in its map.
        /// </summary>
        public TrieNode root = new TrieNode();

        /// <summary>
        /// The last node becomes a word unless it already is one: a duplicate keeps its first weight,
        /// and inserting "cat" after "cats" marks "cat" while keeping "cats" below it.
        /// </summary>
        public void Insert(string word, int weight, bool chatOnly)
        {
            // Null or empty words are ignored, so the trie never stores an empty word.
            if (string.IsNullOrEmpty(word)) return;
            
            TrieNode current = root;
            TrieNode child = null;
            char letter;
            for (int i = 0; i < word.Length; i++)
            {
                letter = word[i];
                child = current.GetChild(letter);
                if (child == null)
                {
                    // Characters before the last become plain path nodes; only the final character
                    // gets a TrieWord.
                    if (i < word.Length - 1)
                    {
                        child = Insert(letter, current);						
                    }
                    else
                    {
                        child = EndWord(letter, word, current, weight, chatOnly);
                    }
                }
                else if (i == word.Length - 1 && !(child is TrieWord))
                {
                    // An existing plain node at the last character is swapped for a TrieWord that
                    // takes the same child dictionary reference and replaces it in the parent's
                    // map, so every path below stays reachable.
                    TrieWord wordNode = new TrieWord(word, weight, chatOnly);
                    wordNode.nextNodes = child.nextNodes;
                    current.nextNodes[letter] = wordNode;
                    child = wordNode;
                }
                current = child;
            }
        }

        /// <summary>
        /// Adds a plain node for c under node and returns null if c already has an edge; the public
        /// Insert only calls it after GetChild found none.
        /// </summary>
        private TrieNode Insert(char c, TrieNode node)
        {
            if (node.Contains(c))
            {
                return null;
            }

            TrieNode childNode = new TrieNode();
            node.nextNodes.Add(c, childNode);
            return childNode;
        }

        /// <summary>
        /// Same as the char Insert, but creates the TrieWord for a word's final character.
        /// </summary>
        private TrieWord EndWord(char c, string word, TrieNode node, int weight, bool chatOnly)
        {
            if (node.Contains(c))
            {
                return null;
            }

            TrieWord childNode = new TrieWord(word, weight, chatOnly);
            node.nextNodes.Add(c, childNode);

            return childNode;
        }


        /// <summary>
        /// Consumes one character per recursion level from node. With "cats" stored, "cat" walks c,
        /// a, t, ends on a plain node, recurses with an empty string and gets null.
        /// </summary>
        public TrieWord FindWord(string word, TrieNode node)
        {
            if (string.IsNullOrEmpty(word)) return null;
            
            char firstChar = word[0];
            TrieNode child = node.GetChild(firstChar);
            
            if (child != null)
            {
                TrieWord trieWord = child as TrieWord;
                if (trieWord != null && word.Length == 1)
                {
                    return trieWord;
                }
                else
                {
                    return FindWord(word.Substring(1), child);
                }
            }
            
            return null;
        }

        /// <summary>
        /// Collects every word strictly below the prefix's last node, so a word equal to the prefix
        /// itself is not included. An unknown prefix gives an empty list; a null or empty prefix
        /// gives null.
        /// </summary>
        public List<TrieWord> FindAllWords(string word, TrieNode root)
        {
            if (string.IsNullOrEmpty(word)) return null;
            
            List<TrieWord> allWords = new List<TrieWord>();

            TrieNode lastCharNode = GetLastCharNodeOfWord(word, root);
            
            if (lastCharNode != null)
            {
                foreach(var kvPair in lastCharNode.nextNodes)
                {
                    allWords = FindAllWords(kvPair.Key, lastCharNode, allWords);
                }
            }
            
            return allWords;
        }
		
        /// <summary>
        /// Depth-first step: visits the child under c, adds it when it is a word, then recurses
        /// into each of its children.
        /// </summary>
        private List<TrieWord> FindAllWords(char c, TrieNode node, List<TrieWord> allWords)
        {
            TrieNode child = node.GetChild(c);
            if (child != null)
            {
                TrieWord word = child as TrieWord;
                if (word != null)
                {					
                    allWords.Add(word);
					
                    if(word.nextNodes.Count > 0)
                    {
                        foreach(var kvPair in child.nextNodes)
                        {
                            allWords = FindAllWords(kvPair.Key, child, allWords);
                        }
                    }
                }
                else
                {
                    foreach(var kvPair in child.nextNodes)
                    {
                        allWords = FindAllWords(kvPair.Key, child, allWords);
                    }
                }
            }
            
            return allWords;
        }

        /// <summary>
        /// Returns the heaviest word below the prefix node, or, when there is none, a placeholder
        /// with an empty Word and weight -1 that callers must recognise.
        /// </summary>
        public TrieWord GetBestMatch(string word, TrieNode root)
        {
            if (string.IsNullOrEmpty(word)) return null;
            
            TrieWord bestWord = new TrieWord(string.Empty, -1.0f, false);
            
            TrieNode lastCharNode = GetLastCharNodeOfWord(word, root);
            
            if (lastCharNode != null)
            {
                foreach(var kvPair in lastCharNode.nextNodes)
                {
                    bestWord = GetBestMatch(kvPair.Key, lastCharNode, bestWord);
                }
            }
            
            return bestWord;
        }
		
        /// <summary>
        /// Replaces the running best only on a strictly greater weight, so among equal weights the
        /// first one reached wins; weights 3, 7, 7 in visit order end on the first 7.
        /// </summary>
        private TrieWord GetBestMatch(char c, TrieNode node, TrieWord bestWord)
        {
            if(c == (char)0)
                return null;

            TrieNode child = node.GetChild(c);
            if (child != null)
            {
                TrieWord word = child as TrieWord;
                if (word != null)
                {
                    if (word.Weight > bestWord.Weight)
                    {
                        bestWord = word;
                    }
                }

                foreach(var kvPair in child.nextNodes)
                {
                    bestWord = GetBestMatch(kvPair.Key, child, bestWord);
                }
            }
            
            return bestWord;
        }
		
        /// <summary>
        /// Returns up to numMatches words below the prefix, heaviest first.
        /// </summary>
        public List<TrieWord> GetBestMatches(string word, TrieNode root, int numMatches)
        {
            if (string.IsNullOrEmpty(word)) return null;
			
            List<TrieWord> bestMatches = new List<TrieWord>();
			
            // Each slot starts as a placeholder of weight -1 for the pass below to beat.
            for (int i = 0; i < numMatches; i++)
                bestMatches.Add(new TrieWord(string.Empty, -1.0f, false));
            
            List<TrieWord> allWords = FindAllWords(word, root);
			
            // Slot i ends holding the heaviest word heavier than its start that no slot already
            // holds, since Contains checks the whole list. Weights 5, 9, 2 with numMatches 2 give
            // 9 in slot 0 and 5 in slot 1.
            for (int i = 0; i < bestMatches.Count; i++)
            {
                for (int j = 0; j < allWords.Count; j++)
                {
                    if (allWords[j].Weight > bestMatches[i].Weight && !bestMatches.Contains(allWords[j]))
                    {
                        bestMatches[i] = allWords[j];
                    }
                }
            }

            // Slots no word filled are dropped; walking backwards keeps RemoveAt from shifting
            // indices not yet checked.
            for(int i = bestMatches.Count-1; i >= 0; i--)
            {
                if(bestMatches[i].Word == string.Empty && bestMatches[i].Weight == -1.0f)
                {
                    bestMatches.RemoveAt(i);
                }
            }
            
            // Sort uses CompareTo, ascending by weight; Reverse turns that into descending.
            bestMatches.Sort();
            bestMatches.Reverse();
			
            return bestMatches;
        }
		
        /// <summary>
        /// Follows word one character per level and returns the node of its last character, or null
        /// once a character has no edge.
        /// </summary>
        private TrieNode GetLastCharNodeOfWord(string word, TrieNode node)
        {
            if (string.IsNullOrEmpty(word)) return null;
            
            TrieNode child = node.GetChild(word[0]);
            if (child != null)
            {
                if (word.Length > 1)
                {
                    child = GetLastCharNodeOfWord(word.Substring(1), child);
                }
                else if (word.Length == 1)
                {
                    return child;
                }
            }
            
            return child;
        }

        /// <summary>
        /// Line suffix for PrintTrie: word, weight and chat flag for word nodes, nothing for plain
        /// nodes.
        /// </summary>
        private static string isWordNodeDebug(TrieNode node)
        {
            TrieWord word = node as TrieWord;
            if (word != null)
            {
                return " -> \"" + word.Word + "\" w:" + word.Weight + " - co:" + word.ChatOnly;
            }
            else
            {
                return string.Empty;
            }
        }
		
        /// <summary>
        /// Writes one line per edge, indented one space per depth, then descends into children that
        /// have their own children.
        /// </summary>
        public static void PrintTrie(TrieNode node, ref StringBuilder output, int depth = 0)
        {
            string pad = new string(' ', depth);
            foreach(KeyValuePair<char, TrieNode> kvPair in node.nextNodes)
            {
                output.AppendLine(pad + kvPair.Key + isWordNodeDebug(kvPair.Value));
                if(kvPair.Value.nextNodes.Count > 0)
                {
                    PrintTrie(kvPair.Value, ref output, depth + 1);
                }
            }
        }
		
        public static void PrintWordList(List<TrieWord> words, string name)
        {
            foreach(TrieWord word in words)
            {
            }
        }
    }
}
