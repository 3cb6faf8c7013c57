using DG.Tweening;

/// <summary>
/// Track tile data and the tile orders for each difficulty.
/// </summary>
public class HorseRaceData
{
	public int[][] tiles;

	public int[][] beginnerTracks, proTracks;

	public HorseRaceData()
	{
		
		// Tile patterns are indexed by their place in this array, and the tracks below refer to
		// them by that index. Rows hold 5 or 7 values and some are duplicates, so reordering,
		// removing or inserting rows changes every track that uses them.
		tiles = new int[][]
		{
			new int[]{600,0,400,0,100},  	//STRAIGHT
			new int[]{600,1,300,1,100},		//LEFT
			new int[]{600,0,300,1,100},		//LEFT DECEPTION
			new int[]{700,1,300,0,100}, 	//RIGHT DECEPTION
			new int[]{500,0,300,0,100},		//NARROW STRAIGHT
			new int[]{500,0,200,0,200},		//NARROW STRAIGHT OBSTACLE
			new int[]{200,1,200,1,500,2,100},	//LEFT TURN WIDE - 400
			new int[]{200,1,400,2,200,1,100}, 	//LEFT TURN NARROW
			new int[]{300,1,300,0,50,0,100}, 	//DIP LEFT
			new int[]{100,1,100,0,50}, 		//MICRO DEPTH LEFT
			new int[]{100,0,100,1,50}, 		//MICRO DEPTH RIGHT
			new int[]{300,0,500,1,300}, 		//POST RIGHT
			new int[]{200,0,25,0,200,0,200}, 		//STRAIGHT OBSTACLE STEEP
			new int[]{200,1,25,1,200,1,200}, 		//L STRAIGHT OBSTACLE STEEP
			new int[]{200,2,200,2,100,2,200}, 		//LOW MID MID
			new int[]{200,0,200,1,100,2,200}, 		//HIGH LOW MID
			new int[]{200,0,200,1,100,2,200}, 		//HIGH LOW MID
			new int[]{200,2,200,2,100,2,200}, 		//LOW MID MID
			new int[]{700,0,500,0,300}, 		//STRAIGHT
			new int[]{600,1,400,1,300}, 		//STRAIGHT
			new int[]{700,0,500,1,300}, 		//STRAIGHT
			new int[]{600,1,400,0,300}, 		//STRAIGHT
			new int[]{600,0,400,0,200}, 		//STRAIGHT
			new int[]{600,0,300,0,300},		//STRAIGHT
			new int[]{300,1,400,2,200},		//LEFT NARROW
			new int[]{300,0,500,2,200}, 		//RIGHT DECEPTION
			new int[]{400,1,400,1,150}, 		//MICRO DEPTH LEFT
			new int[]{200,1,300,0,150}, 		//DIP STEEP
			new int[]{200,0,300,1,150}, 		//DIP STEEP
			new int[]{400,2,500,1,300}, 		//POST RIGHT
			new int[]{300,0,225,0,300,0,300}, 		//STRAIGHT OBSTACLE STEEP
			new int[]{300,1,225,1,300,1,300}, 		//L STRAIGHT OBSTACLE STEEP
			new int[]{300,2,300,2,200,2,300}, 		//LOW MID MID
			new int[]{300,0,300,1,200,2,300}, 		//HIGH LOW MID
			new int[]{350,2,300,1,200,0,300}, 		//HIGH LOW MID
			new int[]{350,2,400,0,400,2,300} 		//LOW MID MID
		};
		
		// Pro tracks use only tiles 0-17 and beginner tracks only tiles 18-35, each as 9 tiles in
		// order. The two track lists line up row for row: a beginner entry is the pro entry plus
		// 18, so pro row 0 {0,2,...,16} becomes {18,20,...,34}.
		proTracks = new int[][]
		{
			//straights bottom pro
			new int[] {0,2,4,6,8,10,12,14,16},
			
			//straights top pro
			new int[] {1,3,5,7,9,11,13,15,17},
			
			//alt straights mid top pro
			new int[] {0,3,4,7,8,11,12,15,16},
			
			//alt straights mid bottom pro
			new int[] {1,2,5,6,9,10,13,14,17},
			
			//straights top no alt tilts pro
			new int[] {0,1,4,5,8,9,12,13,16},
			
			//straights bottom no alt tilts pro
			new int[] {2,3,6,7,10,11,14,15,17}
		};
		
		beginnerTracks = new int[][]
		{
			//straights bottom
			new int[] {18,20,22,24,26,28,30,32,34}, 		
			
			//straights top
			new int[] {19,21,23,25,27,29,31,33,35},
			
			//alt straights mid top
			new int[] {18,21,22,25,26,29,30,33,34},
			
			//alt straights mid bottom
			new int[] {19,20,23,24,27,28,31,32,35},
			
			//straights top no alt tilts
			new int[] {18,19,22,23,26,27,30,31,34},
			
			//straights bottom no alt tilts
			new int[] {20,21,24,25,28,29,32,33,35}
		};
	}
}
