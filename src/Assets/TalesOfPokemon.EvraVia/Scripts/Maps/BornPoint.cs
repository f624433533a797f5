using System;

// A place the player is sent back to after losing (a healing centre's door).
[Serializable]
public class BornPoint
{
	public MapAreaType map;

	public GameAreaType area;

	public int x;

	public int y;
}
