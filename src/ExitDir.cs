/// <summary>
/// The four exits, in the order ExitManager picks them by index.
/// </summary>
public enum ExitDir { North, East, South, West }
