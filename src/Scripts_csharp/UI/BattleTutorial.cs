using System;

// The scripted first battle (Normal) and first capture (Capture) of the story, guided by UIBattleTutorial/UIBattleTutorial2.
public class BattleTutorial : MonoSingleton<BattleTutorial>
{
    public enum Mode
    {
        Normal,
        Capture
    }

    public void Play(Mode mode, Action onEnd)
    {
        throw new NotImplementedException();
    }
}
