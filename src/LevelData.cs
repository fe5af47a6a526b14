/*
 * Holds one puzzle: a TableauBrique grid, a colour solution list and a set of Tile3D decoration
 * pieces with their positions. The decorate methods cover a grid that is two cells larger than the
 * level with pieces by depth-first backtracking. The pieces must match calcGoal, which marks the
 * border and the wall cells, and validDecoration rechecks a stored result against the same goal.
 * Randomize reorders colours and applies transpose and flips, keeping each cell's direction
 * consistent. uniq hashes the layout into the asset file name. newGrid and newMaze carve floor
 * into an all-wall grid by random walks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public class LevelData : ScriptableObject {
	public TableauBrique level;
	public BriqueBlockEdit __;
	public int index;
	[HideInInspector]
	public int nbr_collisions;
	[HideInInspector]
	public int difficulty;
	[HideInInspector]
	public int nbr_tp;

	public List<int> solution;

	public List<Tile3D> modeles;
	public List<Position2> positions;

	[Serializable]
	public class Position2 {
		public int x, y;

		public Position2(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Returns the opposite direction; the default branch is not reached for the four declared
	/// values.
	/// </summary>
	public static Sens reverseSens(Sens s) {
		switch (s) {
		case Sens.Bottom:
			return Sens.Top;
		case Sens.Top:
			return Sens.Bottom;
		case Sens.Left:
			return Sens.Right;
		case Sens.Right:
			return Sens.Left;
		default:
			return Sens.Left;
		}
	}

	/// <summary>
	/// Shuffles a copy with the Fisher-Yates method; Random.Range with int bounds excludes the
	/// maximum, so j lies in [i, Length-1]. The input array is not changed.
	/// </summary>
	private T[] permutation<T>(T[] tab) {
		T[] tab2 = new T[tab.Length];
		for (int i = 0; i<tab2.Length; i++) {
			tab2[i] = tab[i];
		}
		for (int i = 0; i<tab2.Length; i++) {
			int j = UnityEngine.Random.Range(i, tab2.Length);
			T tmp = tab2[i];
			tab2[i] = tab2[j];
			tab2[j] = tmp;
		}
		return tab2;
	}

	public bool validDecoration {
		get {
			// Stamps each stored model at its position again. It returns false for a null model or
			// one that runs past the right or bottom edge. Then every cell must have floor from a
			// non-obstacle piece, and its solid state must equal the goal.
			bool[,] goal = this.calcGoal;
			int sx = level.sx+2, sy = level.sy+2;
			bool[,] filled = new bool[sx, sy];
			bool[,] filledFloor = new bool[sx, sy];
			for (int i = 0; i<positions.Count; i++) {
				Tile3D tile = modeles[i];
				if (tile ==  null) {
					return false;
				}
				int i0 = positions[i].x, j0 = positions[i].y;
				for (int j = 0; j<tile.grid.sx; j++) {
					for (int k = 0; k<tile.grid.sy; k++) {
						if ((i0+j >= sx) || (j0+k >= sy)) {
							return false;
						}
						if (tile.grid[j, k]) {
							filled[i0+j, j0+k] = true;
						}
						if (!tile.obstacle) {
							filledFloor[i0+j, j0+k] = true;
						}
					}
				}
			}
			bool mismatch = false;
			for (int i = 0; i<sx; i++) {
				for (int j = 0; j<sy; j++) {
					if (!filledFloor[i, j] || filled[i, j] != goal[i, j]) {
						mismatch = true;
						goto exitloop;
					}
				}
			}
		exitloop:
			return !mismatch;
		}
	}

	/// <summary>
	/// Thrown deep inside the recursion and caught only by the public decorate, to abandon the
	/// whole search at once.
	/// </summary>
	class TimeOutException: Exception {
	}

	/// <summary>
	/// Counts recursive calls so the clock is read only every 1000 calls; startTime is set by the
	/// public decorate.
	/// </summary>
	private int ndecorate;
	private System.DateTime startTime;

	/// <summary>
	/// One backtracking step. It succeeds when every cell has floor and filled equals goal.
	/// Otherwise it scans the anchor cells from i0 and tries each piece of the next ordering in
	/// tiles_li, rotating through the orderings on each call. filled and filledFloor are shared,
	/// and each placement is undone when its branch fails.
	/// </summary>
	public bool decorate(List<int> xs, List<int> ys, List<int> fx, List<int> fy, 
	                     int i0, int sx, int sy, bool[,] filled, bool[,] filledFloor, 
	                     bool[,] goal, List<Tile3D[]> tiles_li, int index_tiles_li,
	                     List<Tile3D> modeles, List<Position2> positions) {
		ndecorate++;
		Tile3D[] tiles = tiles_li[index_tiles_li];
		index_tiles_li = (index_tiles_li+1)%tiles_li.Count;
		bool mismatch = false;
		for (int i = 0; i<sx; i++) {
			for (int j = 0; j<sy; j++) {
				if (!filledFloor[i, j] || filled[i, j] != goal[i, j]) {
					mismatch = true;
					goto exitloop;
				}
			}
		}
	exitloop:
		if (ndecorate % 1000 == 0) {
			TimeSpan ts = (System.DateTime.Now-startTime).Duration();
			// Aborts once the Seconds value of the elapsed time exceeds 10.
			if (ts.Seconds > 10) {
				throw new TimeOutException();
			}
		}
		if (!mismatch) {
			return true;
		}
		for (int i = i0; i<xs.Count; i++) {
			// Anchors whose cell already has floor and either is solid or must stay empty need
			// nothing more.
			if ((filled[xs[i], ys[i]] || !goal[xs[i], ys[i]]) && 
			    filledFloor[xs[i], ys[i]]) {
				continue;
			}
			foreach (Tile3D tile in tiles) {
				// An fx or fy of -1 makes the anchor the piece's right or bottom cell. For
				// example, an anchor at x = sx-1 with a piece 2 wide gives xPrime = sx-2, so the
				// piece covers the last two columns.
				int xPrime = xs[i]+(tile.grid.sx-1)*fx[i];
				int yPrime = ys[i]+(tile.grid.sy-1)*fy[i];
				if (xPrime+tile.grid.sx > sx || yPrime+tile.grid.sy > sy) {
					continue;
				}
				// Each edge flag of a piece must equal exactly whether it touches that border, so
				// border pieces only go on borders and inner pieces only inside.
				if (tile.left != (xPrime == 0) ||
				    tile.right != (xPrime+tile.grid.sx == sx) ||
				    tile.top != (yPrime == 0) ||
				    tile.bottom != (yPrime+tile.grid.sy == sy)) {
					continue;
				}
				for (int j = 0; j<tile.grid.sx; j++) {
					for (int k = 0; k<tile.grid.sy; k++) {
						// A solid cell may not land on a filled cell or on a cell that must stay
						// empty. A non-obstacle piece may not overlap floor already laid.
						if ((tile.grid[j, k] && (filled[xPrime+j, yPrime+k] || !goal[xPrime+j, yPrime+k])) || 
						    (filledFloor[xPrime+j, yPrime+k] && !tile.obstacle)) {
							goto next_tile;
						}
					}
				}
				// touched records whether the placement added any solid or floor cell; a piece
				// that adds nothing is skipped, and since it changed nothing there is nothing to
				// undo.
				bool touched = false;
				for (int j = 0; j<tile.grid.sx; j++) {
					for (int k = 0; k<tile.grid.sy; k++) {
						if (tile.grid[j, k]) {
							filled[xPrime+j, yPrime+k] = true;
							touched = true;
						}
						if (!tile.obstacle) {
							if (!filledFloor[xPrime+j, yPrime+k]) {
								touched = true;
							}
							filledFloor[xPrime+j, yPrime+k] = true;
						}
					}
				}
				if (!touched) {
					continue;
				}
				// Recursion restarts at the same anchor so more pieces can be added there. On
				// success the piece is appended while the calls return, so the deepest placement
				// comes first in modeles and positions.
				if (decorate(xs, ys, fx, fy, i, sx, sy, filled, filledFloor, goal, tiles_li, index_tiles_li, modeles, positions)) {
					modeles.Add(tile);
					positions.Add(new Position2(xPrime, yPrime));
					return true;
				} else {
					// Undoing by clearing is exact because the conflict check proved these cells
					// were unset before the placement.
					for (int j = 0; j<tile.grid.sx; j++) {
						for (int k = 0; k<tile.grid.sy; k++) {
							if (!tile.obstacle) {
								filledFloor[xPrime+j, yPrime+k] = false;
							}
							if (tile.grid[j, k]) {
								filled[xPrime+j, yPrime+k] = false;
							}
						}
					}
				}
			next_tile: ;
			}
			// If no piece satisfied this anchor, this branch fails and the caller tries its next
			// piece.
			if ((!filled[xs[i], ys[i]] && goal[xs[i], ys[i]]) || !filledFloor[xs[i], ys[i]]) {
				return false;
			}
		}
		return false;
	}

	public bool[,] calcGoal {
		get {
			// The goal grid has a one-cell frame: the frame is solid and level cell (i, j) maps to
			// (i+1, j+1). A 3x2 level gives a 5x4 goal with level[0,0] at goal[1,1].
			int sx = level.sx+2, sy = level.sy+2;
			bool[,] goal = new bool[sx, sy];
			for (int i = 0; i<sx; i++) {
				goal[i, 0] = true;
				goal[i, sy-1] = true;
			}
			for (int i = 0; i<sy; i++) {
				goal[0, i] = true;
				goal[sx-1, i] = true;
			}
			for (int i = 0; i<level.sx; i++) {
				for (int j = 0; j<level.sy; j++) {
					if (level[i, j].bg == BG.mur) {
						goal[i+1, j+1] = true;
					}
				}
			}
			return goal;
		}
	}

	public bool decorate(GameObject pieces) {
		ndecorate = 0;
		this.startTime = System.DateTime.Now;
		int sx = level.sx+2;
		int sy = level.sy+2;
		Debug.Log("sx = "+sx+" sy="+sy);
		bool[,] filled = new bool[sx, sy];
		bool[,] filledFloor = new bool[sx, sy];
		bool[,] goal = this.calcGoal;
		// Builds 10 random orderings of the child pieces, each sorted so that pieces with a higher
		// contraintesCount are tried first.
		Tile3D[] tiles = pieces.GetComponentsInChildren<Tile3D>();
		modeles = new List<Tile3D>();
		positions = new List<Position2>();
		List<Tile3D[]> tiles_li = new List<Tile3D[]>();
		for (int n = 0; n < 10; n++) {
			Tile3D[] tiles2 = permutation(tiles);
			for (int i = 0; i<tiles2.Length; i++) {
				for (int j = i+1; j<tiles2.Length; j++) {
					if (tiles2[i].contraintesCount < tiles2[j].contraintesCount) {
						Tile3D tmp = tiles2[i];
						tiles2[i] = tiles2[j];
						tiles2[j] = tmp;
					}
				}
			}
			tiles_li.Add(tiles2);
		}

		try {
			// Anchors in order: the four corners, with right and bottom corners flipped so pieces
			// extend inward, then the top and bottom edges, the left and right edges, then every
			// cell column by column. Duplicate anchors are harmless because satisfied anchors are
			// skipped.
			List<int> xs = new List<int>();
			List<int> ys = new List<int>();
			List<int> fxs = new List<int>();
			List<int> fys = new List<int>();
			xs.Add(0);
			ys.Add(0);
			fxs.Add(0);
			fys.Add(0);
			xs.Add(sx-1);
			ys.Add(0);
			fxs.Add(-1);
			fys.Add(0);
			xs.Add(0);
			ys.Add(sy-1);
			fxs.Add(0);
			fys.Add(-1);
			xs.Add(sx-1);
			ys.Add(sy-1);
			fxs.Add(-1);
			fys.Add(-1);
			for (int i = 0; i<sx; i++) {
				xs.Add(i);
				ys.Add(0);
				fxs.Add(0);
				fys.Add(0);
				xs.Add(i);
				ys.Add(sy-1);
				fxs.Add(0);
				fys.Add(-1);
			}
			for (int i = 0; i<sy; i++) {
				xs.Add(0);
				ys.Add(i);
				fxs.Add(0);
				fys.Add(0);
				xs.Add(sx-1);
				ys.Add(i);
				fxs.Add(-1);
				fys.Add(0);
			}
			for (int i = 0; i<sx; i++) {
				for (int j = 0; j<sy; j++) {
					xs.Add(i);
					ys.Add(j);
					fxs.Add(0);
					fys.Add(0);
				}
			}
			if (decorate(xs, ys, fxs, fys, 0, sx, sy, filled, filledFloor, goal, tiles_li, 0, modeles, positions)) {
				Debug.Log("decorate OK "+(System.DateTime.Now - this.startTime));
				return true;
			} else {
				Debug.Log("decorate NON "+(System.DateTime.Now - this.startTime));
				return false;
			}
		} catch (TimeOutException) {
			Debug.Log("TIMEOUT... trying another order !");
			return false;
		}
	}

	/// <summary>
	/// Turns every empty background cell into a wall.
	/// </summary>
	public void FillEmpty() {
		for (int i = 0; i < level.sx; i++) {
			for (int j = 0; j < level.sy; j++) {
				if (level[i, j].bg == BG.vide) {
					level[i, j].bg = BG.mur;
				}
			}
		}
	}

	/// <summary>
	/// Random.Range(0, 2) yields 0 or 1, so in each of the four rounds every transform runs with
	/// probability one half.
	/// </summary>
	public void Randomize() {
		RandomizeColor();
		for (int i = 0; i < 4; i++) {
			if (UnityEngine.Random.Range(0, 2) == 1) {
				Transpose ();
			}
			if (UnityEngine.Random.Range(0, 2) == 1) {
				FlipV ();
			}
			if (UnityEngine.Random.Range(0, 2) == 1) {
				FlipH ();
			}
		}
	}

	/// <summary>
	/// Cells are copied by reference into a grid with swapped sizes, and directions are mirrored
	/// across the diagonal: Bottom and Right swap, Top and Left swap.
	/// </summary>
	public void Transpose() {
		TableauBrique levelprime = new TableauBrique();
		levelprime.content = new Brique[level.sx*level.sy];
		levelprime.sx = level.sy;
		levelprime.sy = level.sx;
		for (int i = 0; i < level.sy; i++) {
			for (int j = 0; j < level.sx; j++) {
				levelprime[i, j] = level[j, i];
			}
		}
		for (int i = 0; i < level.sy; i++) {
			for (int j = 0; j < level.sx; j++) {
				if (levelprime[i, j].sens == Sens.Bottom) {
					levelprime[i, j].sens = Sens.Right;
				} else if (levelprime[i, j].sens == Sens.Right) {
					levelprime[i, j].sens = Sens.Bottom;
				} else if (levelprime[i, j].sens == Sens.Top) {
					levelprime[i, j].sens = Sens.Left;
				} else if (levelprime[i, j].sens == Sens.Left) {
					levelprime[i, j].sens = Sens.Top;
				}
			}
		}
		level = levelprime;
	}

	/// <summary>
	/// Mirrors the columns (x to sx-1-x) and swaps Left and Right.
	/// </summary>
	public void FlipH() {
		TableauBrique levelprime = new TableauBrique();
		levelprime.content = new Brique[level.sx*level.sy];
		levelprime.sx = level.sx;
		levelprime.sy = level.sy;
		for (int i = 0; i < level.sx; i++) {
			for (int j = 0; j < level.sy; j++) {
				levelprime[i, j] = level[level.sx-1-i, j];
			}
		}
		for (int i = 0; i < level.sx; i++) {
			for (int j = 0; j < level.sy; j++) {
				if (levelprime[i, j].sens == Sens.Left) {
					levelprime[i, j].sens = Sens.Right;
				} else if (levelprime[i, j].sens == Sens.Right) {
					levelprime[i, j].sens = Sens.Left;
				}
			}
		}
		level = levelprime;
	}

	/// <summary>
	/// Mirrors the rows (y to sy-1-y) and swaps Top and Bottom.
	/// </summary>
	public void FlipV() {
		TableauBrique levelprime = new TableauBrique();
		levelprime.content = new Brique[level.sx*level.sy];
		levelprime.sx = level.sx;
		levelprime.sy = level.sy;
		for (int i = 0; i < level.sx; i++) {
			for (int j = 0; j < level.sy; j++) {
				levelprime[i, j] = level[i, level.sy-1-j];
			}
		}
		for (int i = 0; i < level.sx; i++) {
			for (int j = 0; j < level.sy; j++) {
				if (levelprime[i, j].sens == Sens.Top) {
					levelprime[i, j].sens = Sens.Bottom;
				} else if (levelprime[i, j].sens == Sens.Bottom) {
					levelprime[i, j].sens = Sens.Top;
				}
			}
		}
		level = levelprime;
	}

	/// <summary>
	/// Draws one random permutation of 0..Level.maxColor-1 and applies it to every cell colour and
	/// every solution entry, so the solution still matches the grid. Each stored colour must be
	/// below maxColor.
	/// </summary>
	public void RandomizeColor() {
		int[] colors = new int[Level.maxColor];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = i;
		}
		for (int i = 0; i < colors.Length; i++) {
			int r = UnityEngine.Random.Range(i, colors.Length);
			int tmp = colors[i];
			colors[i] = colors[r];
			colors[r] = tmp;
		}
		foreach (Brique brique in level.content) {
			brique.color = colors[brique.color];
		}
		for (int i = 0; i < solution.Count; i++) {
			solution[i] = colors[solution[i]];
		}
	}

	/// <summary>
	/// Colour and direction enter the key only for target, TP or monster cells, so levels that
	/// differ only in those fields on other cells get the same hash.
	/// </summary>
	public string uniq {
		get {
			StringBuilder sb = new StringBuilder();
			foreach (Brique brique in level.content) {
				sb.Append(brique.fg.ToString());
				sb.Append(",");
				sb.Append(brique.bg.ToString());
				sb.Append(",");
				sb.Append(brique.monster.ToString());
				sb.Append(",");
				if (brique.fg == FG.target || brique.fg == FG.TP || brique.monster) {
					sb.Append(brique.color.ToString());
					sb.Append(",");
					sb.Append(brique.sens.ToString());
					sb.Append(",");
				}
			}
			return Utils.ToHash(sb.ToString());
		}
	}

	public string path {
		get {
			return "Assets/Levels/"+filename+".asset";
		}
	}

	public string filename {
		get {
			return "Levels_"+uniq;
		}
	}

	// !!! PROCEDURAL GENERATION
	public void newGrid(float fillRate) {
		int x, y, sel, sel2, XMax, YMax, i, hardness;
		XMax = level.sx - 2;
		YMax = level.sy - 2;
		int X;
		X = UnityEngine.Random.Range( 1, XMax - 1 );
		int Y;
		Y = UnityEngine.Random.Range( 1, YMax - 1 );
		int number;
		number = 0;
		sel = 5;
		hardness = 2;
		float fR;
		fR = fillRate + hardness - UnityEngine.Random.Range(0, 4);
		int numberOfGrounds;
		numberOfGrounds = (int) ( XMax * YMax * ( fR / 100 ) );
		List<int> doneX = new List<int>();
		List<int> doneY = new List<int>();
		List<int> listX = new List<int>();
		List<int> listY = new List<int>();
		// Starts from an all-wall grid so that each carved cell can be detected by its wall state.
		for( x = 0; x < level.sx; x++ )
		{
			for( y = 0; y < level.sy; y++ )
			{
				level[x, y].bg = BG.mur;
			}
		}
		do
		{
			level[X, Y].bg = BG.sol;
			doneX.Add( X );
			doneY.Add( Y );
			// Walks onto wall neighbours until the count is reached or selectNext returns -1
			// because the walker is boxed in.
			while( doneX.Count < numberOfGrounds )
			{
				sel = selectNext( X, Y, XMax, YMax );	
				if ( sel == -1 ) break;
				
				switch( sel )
				{		
				case 0:
					X = X + 1;
					break;
				case 1:
					X = X - 1;
					break;
				case 2:
					Y = Y + 1;
					break;
				case 3:
					Y = Y - 1;
					break;
				default:
					break;
				}
				
				level[X, Y].bg = BG.sol;	
				
				doneX.Add( X );
				doneY.Add( Y );
				number = number + 1;
			}
			
			number = 0;
			
			// When stuck, gathers every wall cell next to carved floor within 1..XMax and 1..YMax,
			// and restarts the walk from one chosen at random.
			for( i = 0; i < doneX.Count; i++ )
			{
				X = doneX[i];
				Y = doneY[i];
				
				if ( X + 1 < XMax + 1 && level[X + 1, Y].bg == BG.mur ) // Right
				{
					listX.Add( X + 1 );
					listY.Add( Y );
				}
				if ( X - 1 > 0 && level[X - 1, Y].bg == BG.mur ) // Left
				{
					listX.Add( X - 1 );
					listY.Add( Y );
				}
				if ( Y + 1 < YMax + 1 && level[X, Y + 1].bg == BG.mur ) // Bottom
				{
					listX.Add( X );
					listY.Add( Y + 1 );
				}
				if ( Y - 1 > 0 && level[X, Y - 1].bg == BG.mur ) // Top
				{
					listX.Add( X );
					listY.Add( Y - 1 ); 
				}
			}
			
			sel2 = UnityEngine.Random.Range( 0, listX.Count );
			X = listX[sel2];
			Y = listY[sel2];
			listX.Clear();
			listY.Clear();
		} while( doneX.Count < numberOfGrounds );
	}
	
	/// <summary>
	/// Carves straight corridors from cells in [1, sx-2] by [1, sy-2]. When no wall neighbour
	/// remains, searchWalls jumps to a random carved cell that still borders a wall. It stops once
	/// the target count, taken over the (XMax-1)*(YMax-1) inner cells, is reached.
	/// </summary>
	public void newMaze(float fillRate, float straightRate) {
		int XMax, YMax;
		XMax = level.sx - 1;
		YMax = level.sy - 1;
		int X;
		X = UnityEngine.Random.Range( 1, XMax);
		int Y;
		Y = UnityEngine.Random.Range( 1, YMax);
		int number;
		number = 0;
		float fR;
		fR = fillRate + 2 - UnityEngine.Random.Range(0, 4);
		int numberOfGrounds;
		numberOfGrounds = (int) ( (XMax - 1) * (YMax - 1) * ( fR / 100 ) );
		int direction;
		direction = selectDir( X, Y, XMax, YMax );
		List<int> listX = new List<int>();
		List<int> listY = new List<int>();
		List<int> doneX = new List<int>();
		List<int> doneY = new List<int>();
		wallFill();
		doneX.Add( X );
		doneY.Add( Y );
		level[X,Y].bg = BG.sol;
		do
		{
			direction = selectDir( X, Y, XMax, YMax );
			if ( direction > -1 )
			{
				makeMazeGround( ref X, ref Y, XMax, YMax, numberOfGrounds, direction, straightRate, doneX, doneY );	
			}
			else
			{
				number = searchWalls( doneX, doneY );	
				X = doneX[number];
				Y = doneY[number];
			}
		} while( doneX.Count < numberOfGrounds );
	}

	/// <summary>
	/// endOfLine is how many cells remain before the frame in the chosen direction: moving right
	/// from X=3 with XMax=9 gives 5, up to X=8.
	/// </summary>
	private void makeMazeGround( ref int X, ref int Y, int XMax, int YMax, int numberOfGrounds, int sel, float straightRate, List<int> doneX, List<int> doneY  )
	{
		List<int> listX = new List<int>();
		List<int> listY = new List<int>();
		int randomPathway;
		int lastPosition;
		int steps;
		int endOfLine;
		int maxStraight;
		switch( sel )
		{
		case 0:
			endOfLine = XMax - 1 - X;
			break;		
		case 1:
			endOfLine = X-1;
			break;	
		case 2:
			endOfLine = YMax - 1 - Y;
			break;	
		case 3:
			endOfLine = Y-1;
			break;	
		default:
			endOfLine = 1;
			break;
		}
		level[X,Y].bg = BG.sol;
		// maxStraight shrinks as the maze fills. With straightRate 4 and half the cells carved it
		// is 1+4*0.5 = 3, and the length is then drawn from [3, endOfLine).
		maxStraight = (int)( 1 + straightRate * ( (float)( numberOfGrounds - doneX.Count ) / numberOfGrounds )  );
		if ( maxStraight < endOfLine ) 
		{
			randomPathway = UnityEngine.Random.Range( maxStraight, endOfLine );
		}
		else
		{
			randomPathway = endOfLine;
		}
		steps = 0;
		while( doneX.Count < numberOfGrounds && steps < randomPathway)
		{
			steps = steps + 1;
			switch( sel )
			{
			case 0:
				X = X + 1;
				break;
			case 1:
				X = X - 1;
				break;
			case 2:
				Y = Y + 1;
				break;
			case 3:
				Y = Y - 1;
				break;
			default:
				break;
			}
			// Cells already carved are crossed without being counted again.
			if ( level[X,Y].bg == BG.mur )
			{
				doneX.Add( X );
				doneY.Add( Y );
				level[X,Y].bg = BG.sol;
			}
			listX.Add( X );
			listY.Add( Y );
		}	
		// The next start is a random cell of this corridor, returned through the ref parameters.
		lastPosition = UnityEngine.Random.Range( 0, listX.Count );
		X = listX[lastPosition];
		Y = listY[lastPosition];
	}

	/// <summary>
	/// Returns an index into the carved-cell lists, not a coordinate. The carved cell at that index
	/// has at least one wall neighbour.
	/// </summary>
	private int searchWalls( List<int> listX, List<int> listY )
	{
		int sel, X, Y;
		List<int> listMazeWalls = new List<int>();
		
		for( int i = 0; i < listX.Count; i++ )
		{
			X = listX[i];
			Y = listY[i];
			if ( level[X+1,Y].bg == BG.mur ||
			    level[X-1,Y].bg == BG.mur ||
			    level[X,Y+1].bg == BG.mur ||
			    level[X,Y-1].bg == BG.mur )
			{
				listMazeWalls.Add( i );	
			}
		}		
		sel = UnityEngine.Random.Range( 0, listMazeWalls.Count );
		return listMazeWalls[sel];		
	}
	
	public void wallFill()
	{
		for( int x = 0; x < level.sx; x++ )
		{
			for( int y = 0; y < level.sy; y++ )
			{
				level[x, y].bg = BG.mur;
			}
		}
	}

	/// <summary>
	/// Codes 0 to 3 are right, left, down and up. Neighbours stay within 1..XMax and 1..YMax, and
	/// -1 means there is no wall neighbour.
	/// </summary>
	private int selectNext( int X, int Y, int XMax, int YMax )
	{
		int sel;
		List<int> listVal = new List<int>();
		
		if ( X + 1 < XMax + 1 && level[X+1,Y].bg == BG.mur ) listVal.Add( 0 );//right
		if ( X - 1 > 0 && level[X-1,Y].bg == BG.mur ) listVal.Add( 1 );//left
		if ( Y + 1 < YMax + 1 && level[X,Y+1].bg == BG.mur ) listVal.Add( 2 );//down
		if ( Y - 1 > 0 && level[X,Y-1].bg == BG.mur ) listVal.Add( 3 );//up
		
		if ( listVal.Count == 0 )
			return -1;
		
		sel = UnityEngine.Random.Range( 0, listVal.Count );
		
		return listVal[sel];
	}
	 
	/// <summary>
	/// Same as selectNext, but with a strict upper bound (below XMax and YMax) to suit newMaze's
	/// larger XMax.
	/// </summary>
	private int selectDir( int X, int Y, int XMax, int YMax ) {
		int sel;
		List<int> listVal = new List<int>();
		
		if ( X + 1 < XMax && level[X+1,Y].bg == BG.mur ) listVal.Add( 0 );//right
		if ( X - 1 > 0 && level[X-1,Y].bg == BG.mur ) listVal.Add( 1 );//left
		if ( Y + 1 < YMax && level[X,Y+1].bg == BG.mur ) listVal.Add( 2 );//down
		if ( Y - 1 > 0 && level[X,Y-1].bg == BG.mur ) listVal.Add( 3 );//up
		
		if ( listVal.Count == 0 )
			return -1;
		
		sel = UnityEngine.Random.Range( 0, listVal.Count );
		
		return listVal[sel];
	}
}
