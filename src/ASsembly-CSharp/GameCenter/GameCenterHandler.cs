/// <summary>
/// An empty MonoSingleton component with no members of its own.
/// </summary>
public class GameCenterHandler : MonoSingleton<GameCenterHandler>
{

}
