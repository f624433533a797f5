// Kinds of mutable map objects.
public enum MutObjType
{
    /// <summary>
    /// Task is 0, so an unset field of this type reads as Task.
    /// </summary>
    Task, Push, EventNode, Treasure, Smash
}
