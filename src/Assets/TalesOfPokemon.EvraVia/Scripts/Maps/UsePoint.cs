using System;

// Where the player stands on one floor of the wind city tower.
[Serializable]
public class UsePoint
{
	public int x;

	public int y;

	public MapAreaType map;

	public GameAreaType area;
}
