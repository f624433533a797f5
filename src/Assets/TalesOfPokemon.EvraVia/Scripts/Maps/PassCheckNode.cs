using System;

// A tile between two game areas of one map: walking through it in data1's or data2's direction enters that area.
[Serializable]
public class PassCheckNode
{
	[Serializable]
	public class Side
	{
		public RoleDir handleDir;

		public GameAreaType gameArea;
	}

	// the map tile event (100..124) that marks it
	public int eventID;

	public MapAreaType mapArea;

	public Side data1;

	public Side data2;
}
