using UnityEngine;
using UnityEngine.Events;

public class SliderPuzzle : Saveable
{
	public GameObject barrelPrefab;
	public GameObject cubePrefab;
	public GameObject floorPrefab;
	public GameObject padPrefab;
	public GameObject turnPrefab;
	
	public TextAsset puzzleToLoad;
	public UnityEvent winEvent;
	public AudioClip stopClip;
	
	int height;
	int width;
	
	float xStart;
	float zStart;
	
	char[,] fileTiles;
	char[,] spawnTiles;
	char[,] collisionTiles;
	
	class BarrelState
	{
		public Transform image;
		public int row;
		public int column;
		public int nextRow;
		public int nextColumn;
		public int dirX;
		public int dirZ;
		public bool processed;
	}
	System.Collections.Generic.List<BarrelState> barrels;
	
	bool isAnimating = false;
	float animationT = 0f;
	float totalAnimationT = 0f;
	
	bool solved;

	void Start()
	{
		barrels = new System.Collections.Generic.List<BarrelState>();
		
		string[] lines = this.puzzleToLoad.text.Split('\n');
		this.height = lines.Length;
		width = 0;
		
		for (int i = 0; i < this.height; i++)
		{
			if (lines[i].Length > 0 && lines[i][lines[i].Length - 1] == '\n')
				lines[i] = lines[i].Substring(0, lines[i].Length - 1);
			if (lines[i].Length > 0 && lines[i][lines[i].Length - 1] == '\r')
				lines[i] = lines[i].Substring(0, lines[i].Length - 1);
			
			width = Mathf.Max(width, lines[i].Length);
		}
		
		xStart = 1f - width;
		zStart = (this.height - 1f);
		
		fileTiles = new char[this.height, width];
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < width; j++)
			{
				if (j >= lines[i].Length)
					fileTiles[i, j] = ' ';
				else
					fileTiles[i, j] = lines[i][j];
			}
		
		spawnTiles = fileTiles.Clone() as char[,];
		
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < width; j++)
			{
				// If the barrel goes diagonally through pads, then remove other pads in its way
				if (spawnTiles[i, j] == 'F')
					spawnTiles[i + 1, j + 1] = ' ';
				if (spawnTiles[i, j] == '7')
					spawnTiles[i + 1, j - 1] = ' ';
				if (spawnTiles[i, j] == 'L')
					spawnTiles[i - 1, j + 1] = ' ';
				if (spawnTiles[i, j] == 'J')
					spawnTiles[i - 1, j - 1] = ' ';
			}
		
		collisionTiles = spawnTiles.Clone() as char[,];
		
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < width; j++)
			{
				// If there's a diagonal barrel through a turn, it's like there's a wall there
				if (collisionTiles[i, j] == 'F')
					collisionTiles[i + 1, j + 1] = '#';
				if (collisionTiles[i, j] == '7')
					collisionTiles[i + 1, j - 1] = '#';
				if (collisionTiles[i, j] == 'L')
					collisionTiles[i - 1, j + 1] = '#';
				if (collisionTiles[i, j] == 'J')
					collisionTiles[i - 1, j - 1] = '#';
			}
		
		for (int i = 0; i < this.height; i++)
			for (int j = 0; j < width; j++)
			{
				// Overwrite barrels with floor to make collision behave as expected
				if (collisionTiles[i, j] == 'O')
					collisionTiles[i, j] = ' ';
			}
		
		GameObject spawned;
		
		// Spawn a floor platform big enough to hold the whole puzzle
		spawned = Instantiate(this.floorPrefab, this.transform.position, Quaternion.identity, this.transform);
		spawned.transform.localScale = new Vector3(width, 1f, this.height);
		
		for (int i = 0; i < this.height; i++)
		{
			for (int j = 0; j < width; j++)
			{
				float x = this.xStart + 2f * j;
				float z = this.zStart - 2f * i;
				
				Vector3 pos = this.transform.position + new Vector3(x, 0f, z);
				
				switch(spawnTiles[i, j])
				{
				case ' ':
					continue;
				case '#':
					Instantiate(this.cubePrefab, pos, Quaternion.identity, this.transform);
					continue;
				case 'O':
					if (this.solved)
						continue;
					spawned = Instantiate(this.barrelPrefab, pos, Quaternion.identity, this.transform);
					BarrelState bs = new BarrelState();
					bs.row = i;
					bs.column = j;
					bs.nextRow = i;
					bs.nextColumn = j;
					bs.dirX = 0;
					bs.dirZ = 0;
					bs.image = spawned.transform;
					barrels.Add(bs);
					continue;
				case 'F':
					Instantiate(this.turnPrefab, pos, Quaternion.Euler(0f, 180f, 0f), this.transform);
					continue;
				case '7':
					Instantiate(this.turnPrefab, pos, Quaternion.Euler(0f, -90f, 0f), this.transform);
					continue;
				case 'L':
					Instantiate(this.turnPrefab, pos, Quaternion.Euler(0f, 90f, 0f), this.transform);
					continue;
				case 'J':
					Instantiate(this.turnPrefab, pos, Quaternion.identity, this.transform);
					continue;
				case 'X':
					if (this.solved)
					{
						spawned = Instantiate(this.barrelPrefab, pos, Quaternion.identity, this.transform);
						BarrelState bs2 = new BarrelState();
						bs2.row = i;
						bs2.column = j;
						bs2.nextRow = i;
						bs2.nextColumn = j;
						bs2.dirX = 0;
						bs2.dirZ = 0;
						bs2.image = spawned.transform;
						barrels.Add(bs2);
					}
					
					Instantiate(this.padPrefab, pos, Quaternion.identity, this.transform);
					continue;
				}
			}
		}
	}
	
	void Update()
	{
		// Set barrel positions (based on compute step / lerping)
		foreach (BarrelState bs in this.barrels)
		{
			// Ignore collision for turns in the direction they were entered from
			// This allows sliding barrels to start off in the direction they're going to slide
			
			char collideTile = collisionTiles[bs.row, bs.column];
			char ignoreTile = collisionTiles[bs.nextRow, bs.nextColumn];
			
			float x1 = this.xStart + 2f * bs.column;
			float z1 = this.zStart - 2f * bs.row;
			
			Vector3 p1 = this.transform.position + new Vector3(x1, 0f, z1);
			
			float x2 = this.xStart + 2f * bs.nextColumn;
			float z2 = this.zStart - 2f * bs.nextRow;
			
			Vector3 p2 = this.transform.position + new Vector3(x2, 0f, z2);
			
			Vector3 interpolatedPos = Vector3.Lerp(p1, p2, this.animationT);
			
			bool collide = false;
			int collideRow = 0;
			int collideColumn = 0;
			
			if (collideTile == 'F')
			{
				collide = true;
				collideRow = bs.row + 1;
				collideColumn = bs.column + 1;
			}
			else if (collideTile == '7')
			{
				collide = true;
				collideRow = bs.row + 1;
				collideColumn = bs.column - 1;
			}
			else if (collideTile == 'L')
			{
				collide = true;
				collideRow = bs.row - 1;
				collideColumn = bs.column + 1;
			}
			else if (collideTile == 'J')
			{
				collide = true;
				collideRow = bs.row - 1;
				collideColumn = bs.column - 1;
			}
			else if (ignoreTile == 'F')
			{
				collide = true;
				collideRow = bs.nextRow + 1;
				collideColumn = bs.nextColumn + 1;
			}
			else if (ignoreTile == '7')
			{
				collide = true;
				collideRow = bs.nextRow + 1;
				collideColumn = bs.nextColumn - 1;
			}
			else if (ignoreTile == 'L')
			{
				collide = true;
				collideRow = bs.nextRow - 1;
				collideColumn = bs.nextColumn + 1;
			}
			else if (ignoreTile == 'J')
			{
				collide = true;
				collideRow = bs.nextRow - 1;
				collideColumn = bs.nextColumn - 1;
			}
			
			if (collide)
			{
				float x = this.xStart + 2f * collideColumn;
				float z = this.zStart - 2f * collideRow;
				
				Vector3 p = this.transform.position + new Vector3(x, 0f, z);
				
				interpolatedPos = p + 2f * (interpolatedPos - p).normalized;
			}
			
			bs.image.position = interpolatedPos;
		}
		
		if (isAnimating)
		{	
			this.totalAnimationT += Time.deltaTime;
			this.animationT += Mathf.Min(6f * totalAnimationT, 3f) * Time.deltaTime;
			
			if (animationT >= 1f)
			{
				foreach (BarrelState bs in barrels)
				{
					bs.row = bs.nextRow;
					bs.column = bs.nextColumn;
				}
				
				ComputeSlideStep();
				
				// Is the puzzle complete (solved)?
				
				if (!isAnimating)
				{
					bool win = true;
					foreach (BarrelState bs in barrels)
					{
						if (this.spawnTiles[bs.row, bs.column] != 'X')
						{
							win = false;
							break;
						}
					}
					
					if (win)
					{
						if (!solved)
						{
							// Only play the stop noise if the puzzle wasn't already solved
							// (this prevents it from playing on entry)
							this.GetComponent<AudioSource>().Play();
							
							this.winEvent.Invoke();
						}
						
						this.solved = true;
					}
				}
			}
		}
	}
	
	void ComputeSlideStep()
	{
		this.animationT = 0f;
		
		// Rotate the directions of the barrels based on their previous and desired directions
		
		foreach (BarrelState bs in this.barrels)
		{
			char tile = collisionTiles[bs.row, bs.column];
			
			if (tile == 'F' && bs.dirX == 0 && bs.dirZ == -1)
			{
				bs.dirX = 1;
				bs.dirZ = 0;
			}
			if (tile == 'F' && bs.dirX == -1 && bs.dirZ == 0)
			{
				bs.dirX = 0;
				bs.dirZ = 1;
			}
			if (tile == '7' && bs.dirX == 0 && bs.dirZ == -1)
			{
				bs.dirX = -1;
				bs.dirZ = 0;
			}
			if (tile == '7' && bs.dirX == 1 && bs.dirZ == 0)
			{
				bs.dirX = 0;
				bs.dirZ = 1;
			}
			if (tile == 'L' && bs.dirX == 0 && bs.dirZ == 1)
			{
				bs.dirX = 1;
				bs.dirZ = 0;
			}
			if (tile == 'L' && bs.dirX == -1 && bs.dirZ == 0)
			{
				bs.dirX = 0;
				bs.dirZ = -1;
			}
			if (tile == 'J' && bs.dirX == 0 && bs.dirZ == 1)
			{
				bs.dirX = -1;
				bs.dirZ = 0;
			}
			if (tile == 'J' && bs.dirX == 1 && bs.dirZ == 0)
			{
				bs.dirX = 0;
				bs.dirZ = -1;
			}
		}
		
		// Compute the next position for each barrel
		
		System.Collections.Generic.Queue<BarrelState> queue = new System.Collections.Generic.Queue<BarrelState>();
		
		foreach (BarrelState bs in barrels)
		{
			bs.nextColumn = bs.column;
			bs.nextRow = bs.row;
			bs.processed = false;
			queue.Enqueue(bs);
		}
		
		while (queue.Count > 0)
		{
			bool requeue = false;
			
			BarrelState bs = queue.Dequeue();
			int nextRow = bs.row + bs.dirZ;
			int nextColumn = bs.column + bs.dirX;
			
			bool move = true;
			
			// If there's a wall or another barrel or a border here, we can't move
			
			if (nextRow >= this.height || nextRow < 0)
				move = false;
			else if (nextColumn >= this.width || nextColumn < 0)
				move = false;
			
			else if (collisionTiles[nextRow, nextColumn] == '#')
				move = false;
			else if (bs.dirX == 0 && bs.dirZ == 0)
				move = false;
			
			else
			{
				BarrelState obstruction = null;
				foreach (BarrelState otherBs in barrels)
				{
					if (otherBs.row == nextRow && otherBs.column == nextColumn)
					{
						obstruction = otherBs;
						break;
					}
				}
				
				if (obstruction != null)
				{
					if (obstruction.dirX == -bs.dirX && obstruction.dirZ == -bs.dirZ)
						move = false;
					else if (obstruction.dirX == 0 && obstruction.dirZ == 0)
						move = false;
					
					// Requeue this barrel for process 1 if there's an unprocessed obstruction in the way
					else if (!obstruction.processed)
					{
						queue.Enqueue(bs);
						requeue = true;
					}
					
					// Otherwise, the obstruction has already been processed, so we can freely use its updated destination
				}
			}
			
			// Once we know that we can move or not, confirm that
			if (!requeue)
			{
				bs.processed = true;
				
				if (move)
				{
					bs.nextColumn = nextColumn;
					bs.nextRow = nextRow;
				}
				else
				{
					bs.dirX = 0;
					bs.dirZ = 0;
					if (bs.image.GetComponent<AudioSource>().isPlaying)
					{
						// Stop the movement sound when the barrel stops moving
						bs.image.GetComponent<AudioSource>().Stop();
						bs.image.GetChild(1).GetComponent<AudioSource>().Play();
					}
				}
			}
		}
		
		// Process 2: If multiple barrels move to the same spot, make them all stop moving
		// Scan the grid once per barrel: a barrel stopped here can block one aimed at a cell already scanned
		
		for (int scan = 0; scan < this.height * barrels.Count; scan++)
		{
			int i = scan % this.height;
			for (int j = 0; j < this.width; j++)
			{
				BarrelState barrelOnPosition = null;
				
				foreach (BarrelState bs in barrels)
				{
					if (bs.nextColumn == j && bs.nextRow == i)
					{
						if (barrelOnPosition == null)
							barrelOnPosition = bs;
						
						// A barrel that isn't moving keeps its spot, so stop the one moving into it
						
						else if (barrelOnPosition.dirX == 0 && barrelOnPosition.dirZ == 0)
						{
							bs.dirX = 0;
							bs.dirZ = 0;
							bs.nextColumn = bs.column;
							bs.nextRow = bs.row;
						}
						else if (bs.dirX == 0 && bs.dirZ == 0)
						{
							barrelOnPosition.dirX = 0;
							barrelOnPosition.dirZ = 0;
							barrelOnPosition.nextColumn = barrelOnPosition.column;
							barrelOnPosition.nextRow = barrelOnPosition.row;
							
							barrelOnPosition = bs;
						}
						
						// Stop the barrel that comes from the greater row
						
						else if (bs.row > barrelOnPosition.row)
						{
							bs.dirX = 0;
							bs.dirZ = 0;
							bs.nextColumn = bs.column;
							bs.nextRow = bs.row;
						}
						else if (bs.row < barrelOnPosition.row)
						{
							barrelOnPosition.dirX = 0;
							barrelOnPosition.dirZ = 0;
							barrelOnPosition.nextColumn = barrelOnPosition.column;
							barrelOnPosition.nextRow = barrelOnPosition.row;
							
							barrelOnPosition = bs;
						}
						
						// If they're in the same row, stop the barrel with the greater column
						
						else if (bs.column > barrelOnPosition.column)
						{
							bs.dirX = 0;
							bs.dirZ = 0;
							bs.nextColumn = bs.column;
							bs.nextRow = bs.row;
						}
						
						else
						{
							barrelOnPosition.dirX = 0;
							barrelOnPosition.dirZ = 0;
							barrelOnPosition.nextColumn = barrelOnPosition.column;
							barrelOnPosition.nextRow = barrelOnPosition.row;
							
							barrelOnPosition = bs;
						}
					}
				}
			}
		}
		
		// Stop animating when all barrels have stopped
		
		bool stillMoving = false;
		
		foreach (BarrelState bs in barrels)
		{
			if (bs.dirX != 0 || bs.dirZ != 0)
			{
				stillMoving = true;
				break;
			}
		}
		
		if (!stillMoving)
			isAnimating = false;
	}
	
	void StartSlide(int dx, int dz)
	{
		if (!isAnimating && !solved)
		{
			totalAnimationT = 0f;
			isAnimating = true;
			
			foreach (BarrelState bs in barrels)
			{
				bs.dirX = dx;
				bs.dirZ = dz;
				
				bs.image.GetComponent<AudioSource>().Play();
			}
			
			ComputeSlideStep();
		}
	}
	
	public void PressUpButton()
	{
		StartSlide(0, -1);
	}
	
	public void PressLeftButton()
	{
		StartSlide(-1, 0);
	}
	
	public void PressRightButton()
	{
		StartSlide(1, 0);
	}
	
	public void PressDownButton()
	{
		StartSlide(0, 1);
	}

	public override string Save()
	{
		return this.solved.ToString();
	}

	public override void Load(string saveData)
	{
		if (bool.Parse(saveData))
		{
			this.solved = true;
		}
	}
}
