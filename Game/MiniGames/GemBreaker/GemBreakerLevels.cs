/*
 * Builds the text grid of a GemBreaker level and turns rows of that text into gem objects.
 * CreateLevelLayout either reverses an authored layout string or, for generated levels, plans a
 * list of phantom, obstacle and filler row entries and then writes them out as label characters,
 * alternating full-width and one-shorter rows. Each character stands for a GemLevelItem in the
 * shared _levelItems asset. Characters are looked up by label, and the phantom and random-colour
 * items are found by type. CreateLevelRow then reads one line of that text and instantiates a gem
 * for each recognised label.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.GemBreaker
{
	[System.Serializable]
	public class GemLevelItem
	{
		public GemColors		gemType;
		public char				label;
		public Color			labelColor;
		public string			description;
		public GemLevelItem(GemColors inType, char inLabel, Color inColor, string inDescription)
		{
			gemType		= inType;
			label		= inLabel;
			labelColor	= inColor;
			description	= inDescription;
		}
	}
	/// <summary>
	/// Label table asset; GetItemFromLabel and GetItemFromType scan it in order and return null
	/// when nothing matches, so when two items share a label or type the earlier one wins.
	/// </summary>
	public class GemBreakerLevelLayoutData : ScriptableObject
	{
		public GemLevelItem[] items;
	}
	[System.Serializable]
	public class GemObstaclePattern
	{
		public string	pattern;
	}
	[System.Serializable]
	public class GemLevelLayout
	{
		public bool levelMode;
		public string layout;
		public int    gemColorCount;
		public int    phantomCount;
		public int    startingRows;
		public int    turnsBetweenAddingRows = 5;
		public int[]  powerUps;
		public int[]  obstacles;
		public int    rowCount;
	}

	public class GemBreakerLevels : MonoBehaviour 
	{
		public GemBreakerLevelLayoutData		_levelItems;
		public GemObstaclePattern[]	obstaclePatterns;
		/// <summary>
		/// Width of even-numbered generated rows; odd rows get one fewer, e.g. 7, 6, 7, 6.
		/// </summary>
		public int					columns = 7;
		public int					selectedGemType;
		public int					displayMode = 0;

		public GemLevelLayout[]	levelLayouts;

		public int GetGemColorCount(int inLevel)
		{
			return levelLayouts[inLevel].gemColorCount;
		}
		public int GetPhantomCount(int inLevel)
		{
			return levelLayouts[inLevel].phantomCount;
		}
		public int GetStartRows(int inLevel)
		{
			return levelLayouts[inLevel].startingRows;
		}
		public int GetRowDropTurns(int inLevel)
		{
			return levelLayouts[inLevel].turnsBetweenAddingRows;
		}
		/// <summary>
		/// The index is clamped, so -1 gives level 0 and too large a value gives the last level. In
		/// levelMode this also overwrites the layout's phantomCount and gemColorCount, so
		/// GetPhantomCount and GetGemColorCount return the values counted from the text once this
		/// has run.
		/// </summary>
		public string CreateLevelLayout(int inLevel)
		{
			int level = Mathf.Clamp(inLevel,0,levelLayouts.Length-1);

			GemLevelItem	phantomItem 	= GetItemFromType(GemColors.Phantom);
			string layoutString = string.Empty;
			GemLevelLayout gemLayout = levelLayouts[level];
			if(gemLayout.levelMode == true)
			{
				// Rows come out in reverse order: authored "A\nB\nC" becomes "C\nB\nA".
				string[] rows = gemLayout.layout.Split('\n');
				StringBuilder builder = new StringBuilder();
				for(int i = rows.Length-1; i >= 0; --i)
				{
					builder.Append(rows[i]);
					if(i!=0)
					{
						builder.Append("\n");
					}
				}
				layoutString = builder.ToString();

				int phantomCount = 0;
				GemColors gemColorMax = GemColors.Blue;
				for (int i = 0; i < builder.Length; ++i)
				{
					if(builder[i] == phantomItem.label)
					{
						phantomCount++;
					}
					else
					{
						GemLevelItem  gemItem	= GetItemFromLabel( builder[i] );
						// Only types ordered before Rainbow count as colours; power-ups and
						// later types never raise the colour count.
						if(gemItem!=null && gemItem.gemType < GemColors.Rainbow)
						{
							gemColorMax = (GemColors)Mathf.Max((int)gemColorMax,(int)gemItem.gemType);
						}
					}
				}
				gemLayout.phantomCount = phantomCount;
				// The colour count is the highest colour value found plus one, starting from
				// Blue's value when no colour label appears; e.g. a highest value of 3 gives 4.
				gemLayout.gemColorCount = (int)gemColorMax+1;
			}
			else
			{
				layoutString = CreateRandomLevelLayout(gemLayout);
			}

			return layoutString;
		}

		/// <summary>
		/// Plans entries "P" (phantom row), "O,n" (obstacle pattern n, one-based) and "R" (filler
		/// row), then writes them as text. rowCount tracks planned rows so padding stops at
		/// inLevel.rowCount.
		/// </summary>
		private string CreateRandomLevelLayout(GemLevelLayout inLevel)
		{
			GemLevelItem	randomItem 		= GetItemFromType(GemColors.RandomColor);
			GemLevelItem	phantomItem 	= GetItemFromType(GemColors.Phantom);
			

			List<string> layout = new List<string>();
			int rowCount = 0;
			for(int i = 0; i < inLevel.phantomCount; ++i)
			{
				layout.Add( "P" );
				rowCount++;
			}
			// With at least two phantoms, half the time obstacles may go before the first phantom;
			// otherwise insertion starts at index 1 and a phantom entry stays first.
			bool randomizeObstacles = inLevel.phantomCount>1 && Random.value>=0.5f;
			int minIndexObstacle = randomizeObstacles ? 0 : 1;
			int obstacleIndex = 0;
			int obstaclesLeft = inLevel.obstacles.Length;
			for(int i = minIndexObstacle; i < layout.Count; ++i)
			{
				// Obstacles left divided by entries left. Each whole unit inserts one obstacle for
				// certain, and the remaining fraction is the chance of one more. E.g. 2 obstacles
				// over P,P,P from index 1: the ratio 2/2 inserts at index 1, then at index 3 the
				// ratio 1/1 inserts the other, giving P,O,P,O,P.
				float parsPerobstacleCount = (float)(obstaclesLeft)/(float)((layout.Count-i));
				while(parsPerobstacleCount >= 1.0f && obstacleIndex<inLevel.obstacles.Length)
				{
					int obstacleId = inLevel.obstacles[obstacleIndex];
					layout.Insert(i,"O," + obstacleId.ToString() );
					// Counts rows of the pattern at that value minus one, the same pattern the
					// writing pass reads later.
					if(obstacleId>=1 && obstacleId<=obstaclePatterns.Length)
					{
						rowCount+= obstaclePatterns[obstacleId-1].pattern.Split('\n').Length;
					}
					obstaclesLeft--;
					obstacleIndex++;
					parsPerobstacleCount--;
					i++;
				}
				if(Random.value<=parsPerobstacleCount && obstacleIndex<inLevel.obstacles.Length)
				{
					int obstacleId = inLevel.obstacles[obstacleIndex];
					layout.Insert(i,"O," + obstacleId.ToString() );
					if(obstacleId>=1 && obstacleId<=obstaclePatterns.Length)
					{
						rowCount+= obstaclePatterns[obstacleId-1].pattern.Split('\n').Length;
					}
					obstaclesLeft--;
					i++;
					obstacleIndex++;
				}
			}

			for(int i = 0; i < layout.Count; ++i)
			{
				int rowsLeft = Mathf.Max(inLevel.rowCount-rowCount,0);
				if(rowsLeft<=0)
				{
					break;
				}
				int paddingRows = 0;
				if(i==0)
				{
					// Random.Range's int maximum is exclusive, so the first entry gets 0 up to
					// min(startingRows, rowsLeft) filler rows.
					paddingRows = Random.Range(0,Mathf.Min(inLevel.startingRows+1,rowsLeft+1));
				}
				else if(i==layout.Count-1)
				{
					paddingRows = rowsLeft;
				}
				else
				{
					// Middle entries get at least one row; e.g. 10 rows left at index 2 of 6
					// entries gives Random.Range(1, 6), so 1 to 5 rows.
					paddingRows = Random.Range(1,Mathf.Max(2,rowsLeft-(layout.Count-i)));
				}
				for(int r = 0; r < paddingRows; ++r)
				{
					layout.Insert(i,"R");
					i++;
					rowCount++;
				}
			}
			StringBuilder stringBuilder = new StringBuilder();
			rowCount = 0;
			for(int i = 0; i< layout.Count; ++i)
			{
				if(i>0)
				{
					stringBuilder.Append("\n");
				}

				int columnCount = (rowCount%2)==0 ? columns : (columns-1);
				if(layout[i][0] == 'P')
				{
					stringBuilder.Append(new string(randomItem.label,columnCount));
					int phantomIndex = stringBuilder.Length - columnCount;
					int replaceIndex = Random.Range(phantomIndex,stringBuilder.Length);
					stringBuilder.Replace(randomItem.label,phantomItem.label,replaceIndex,1);
					rowCount++;
				}
				else if(layout[i][0] == 'O')
				{
					string[] split = layout[i].Split(',');
					int patternIndex;
					if(split.Length>1 && int.TryParse(split[1],out patternIndex))
					{
						patternIndex--;
						if(patternIndex>=0 && patternIndex<obstaclePatterns.Length)
						{
							string pattern = obstaclePatterns[patternIndex].pattern;
							string[] patternStrings = pattern.Split('\n');
							int len = patternStrings[patternStrings.Length-1].Length;
							// The pattern's last line is written first; if its width does not
							// match this row's parity, one filler row is written before it to
							// shift the parity.
							if( columnCount != len)
							{
								stringBuilder.Append(new string(randomItem.label,columnCount));
								stringBuilder.Append("\n");
								rowCount++;
							}

							for(int p = patternStrings.Length-1; p >= 0; --p)
							{
								stringBuilder.Append(patternStrings[p]);
								if(p>0)
								{
									stringBuilder.Append("\n");
								}
							}
							rowCount+=patternStrings.Length;
						}
					}
				}
				else if(layout[i][0] == 'R')
				{
					stringBuilder.Append(new string(randomItem.label,columnCount));
					rowCount++;
				}
			}

			// Twenty extra filler rows follow the planned ones, continuing the alternating widths.
			int border = 0;
			while(border < 20)
			{
				int columnCount = (rowCount%2)==0 ? columns : (columns-1);
				stringBuilder.Append("\n");
				stringBuilder.Append(new string(randomItem.label,columnCount));
				border++;
				rowCount++;
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Unknown and Empty labels add null so list positions stay aligned with columns. Every
		/// other label instantiates a new copy of the prefab, which the caller receives in the
		/// list.
		/// </summary>
		public List<GemBreakerGem> CreateLevelRow(string inRow, GemBreakerGem inGemPrefab)
		{
			List<GemBreakerGem> row = new List<GemBreakerGem>();
			for(int i = 0; i < inRow.Length; ++i)
			{
				GemLevelItem  gemItem		= GetItemFromLabel( inRow[i] );
				if(gemItem==null || gemItem.gemType == GemColors.Empty)
				{
					row.Add(null);
					continue;
				}

				GemBreakerGem gem = GameObject.Instantiate(inGemPrefab) as GemBreakerGem;
				if( gemItem.gemType == GemColors.RandomColor )
				{
					gem.SetRandomColorForGrid(0, 0);
				}
				else if( gemItem.gemType == GemColors.RandomPowerUp )
				{
					// A random power-up picks Rainbow or Bomb with equal odds.
					GemColors colorCol = Random.value>=0.5f ? GemColors.Rainbow : GemColors.Bomb;
					gem.SetColor(colorCol,true);
				}
				else
				{
					gem.SetColor(gemItem.gemType,true);
				}
				row.Add(gem);
			}
			return row;
		}

		private GemLevelItem GetItemFromLabel(char inLabel)
		{
			GemLevelItem matchedItem = null;
			for (int i = 0; i < _levelItems.items.Length; ++i)
			{
				if(_levelItems.items[i].label == inLabel)
				{
					matchedItem = _levelItems.items[i];
					break;
				}
			}
			return matchedItem;
		}
		private GemLevelItem GetItemFromType(GemColors inType)
		{
			GemLevelItem matchedItem = null;
			for (int i = 0; i < _levelItems.items.Length; ++i)
			{
				if(_levelItems.items[i].gemType == inType)
				{
					matchedItem = _levelItems.items[i];
					break;
				}
			}
			return matchedItem;
		}
	}

}//end namespace
