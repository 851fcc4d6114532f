// Stand-in for NGUI's NGUIMath (the two interpolations the game uses) and EventDelegate (only its Callback type).
public static class NGUIMath
{
    // Unclamped linear interpolation.
    public static float Lerp(float from, float to, float factor) { return from * (1f - factor) + to * factor; }

    // Eases `from` toward `to` as a spring of the given strength would in `deltaTime` seconds (at most 1).
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        return from + (to - from) * (1f - System.MathF.Exp(-strength * deltaTime));
    }
}

public class EventDelegate
{
    public delegate void Callback();
}
