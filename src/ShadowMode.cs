/// <summary>
/// The shadow's behaviour, lowest rage first, as ShadowDirector's thresholds order it.
/// </summary>
public enum ShadowMode { Wander, Agitated, Chase, Berserk }
