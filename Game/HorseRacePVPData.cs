/*
 * Holds the fixed track layouts for the horse race: tiles lists short segments of ground and
 * hurdles, and each difficulty lists six tracks of nine tile indices. The game manager builds a
 * new instance before each course, picks one track row with a seeded random index and walks its
 * tiles in order to place hurdles.
 */
using UnityEngine;

public class HorseRacePVPData
{
	//the format for int[][] is {tileLength, tileType, $tileLength, $tileType, ...$}
	public int[][] tiles;
	
	/// <summary>
	/// Beginner tracks draw only on tiles 18 to 35 and pro tracks only on tiles 0 to 17; medium
	/// tracks alternate between the two ranges. Every index must stay below the 36 rows of tiles.
	/// </summary>
	public int[][] beginnerTracks;
	public int[][] mediumTracks;
	public int[][] proTracks;
	
	public HorseRacePVPData()
	{
		// Rows are read value by value: 5 or less is a hurdle type, anything larger is that many
		// track units of open ground. So {600,0, 400,0, 200} gives 600 of ground, a hurdle, 400 of
		// ground, a hurdle, then 200 of ground.
		tiles = new int[][]{
			new int[]{600,0, 400,0, 200},
			new int[]{600,1, 300,1, 250},
			new int[]{600,0, 300,1, 250},
			new int[]{700,1, 300,0, 200},
			new int[]{500,0, 300,0, 200},
			new int[]{500,0, 200,0, 200},

			
			new int[]{200,1, 250,1, 500,2, 300},
			new int[]{200,1, 400,2, 200,1, 250},
			new int[]{300,1, 300,0, 200,0, 200},
			new int[]{100,1, 250,0, 200},
			new int[]{100,0, 200,1, 250},
			new int[]{300,0, 500,1, 300},
		
			
			new int[]{200,0, 200,0, 200,0, 200},
			new int[]{200,1, 250,1, 250,1, 250},
			new int[]{200,2, 200,2, 200,2, 200},
			new int[]{200,0, 200,1, 250,2, 200},
			new int[]{200,0, 200,1, 250,2, 200},
			new int[]{200,2, 200,2, 200,2, 200},
			
			new int[]{700,0, 500,0, 300},
			new int[]{600,1, 400,1, 300},
			new int[]{700,0, 500,1, 300},
			new int[]{600,1, 400,0, 300},
			new int[]{600,0, 400,0, 200},
			new int[]{600,0, 300,0, 300},
			new int[]{300,1, 400,2, 400},
			new int[]{300,0, 500,2, 200},
			new int[]{400,1, 400,1, 150},
			new int[]{200,1, 300,0, 150},
			new int[]{200,0, 300,1, 150},
			new int[]{400,2, 500,1, 300},			
			new int[]{300,0, 225,0, 300,0, 300},
			new int[]{300,1, 225,1, 300,1, 300},
			new int[]{300,2, 400,2, 400,2, 300},
			new int[]{300,0, 300,1, 200,2, 400},
			new int[]{350,2, 400,1, 200,0, 300}, 
			new int[]{350,2, 400,0, 400,2, 300}, 
			
		};
		
		proTracks = new int[][]{
			new int[]{0,2,4,6,8,10,12,14,16},
			new int[]{1,3,5,7,9,11,13,15,17},
			new int[]{0,3,4,7,8,11,12,15,16},
			new int[]{1,2,5,6,9,10,13,14,17},
			new int[]{0,1,4,5,8,9,12,13,16},
			new int[]{2,3,6,7,10,11,14,15,17},
		};
		
		mediumTracks = new int[][]{
			new int[]{18,2,22,6,26,10,30,14,34},
			new int[]{19,3,23,7,27,11,31,15,35},
			new int[]{18,3,22,7,26,11,30,15,34},
			new int[]{19,2,23,6,27,10,31,14,35},
			new int[]{18,1,22,5,26,9,30,13,34},
			new int[]{20,3,24,7,28,11,32,15,35},
		};
		
		beginnerTracks = new int[][]{
			new int[]{18,20,22,24,26,28,30,32,34},
			new int[]{19,21,23,25,27,29,31,33,35},
			new int[]{18,21,22,25,26,29,30,33,34},
			new int[]{19,20,23,24,27,28,31,32,35},
			new int[]{18,19,22,23,26,27,30,31,34},
			new int[]{20,21,24,25,28,29,32,33,35},
		};
	}
}
