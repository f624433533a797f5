// Full-screen map animations; bundle and prefab "MA_<name>".
public enum MutAnimType
{
    Fly, Smash, Surf
}
