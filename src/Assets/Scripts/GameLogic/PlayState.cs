// What the hero is doing: walking, running, cycling, swimming, fishing.
public enum PlayState
{
    idle, walk, run, bicycle, bicycle_idle, swim, swim_idle, fishing, fishing_finish
}
