/*
 * Maps each tile of the loaded map to its door; a door registered on a taken tile replaces the old
 * one, and an empty tile yields null.
 */
using System.Collections.Generic;
using UnityEngine;

// The doors of the loaded map, by tile.
public class DoorManager : MonoBehaviour
{
    public static DoorManager Instance { get; private set; }

    readonly Dictionary<long, DoorControl> doors = new Dictionary<long, DoorControl>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    static long Key(int x, int y)
    {
        // x fills the high 32 bits and y the low ones, cast to uint so a negative y does not
        // sign-extend over x: (2, 3) gives 0x0000000200000003.
        return ((long)x << 32) | (uint)y;
    }

    public void AddDoor(int x, int y, DoorControl door)
    {
        doors[Key(x, y)] = door;
    }

    public DoorControl GetDoorCtrlInPoint(int x, int y)
    {
        DoorControl door;
        doors.TryGetValue(Key(x, y), out door);
        return door;
    }

    public void Clear()
    {
        doors.Clear();
    }
}
