/// <summary>
/// Music playback state; the zero default is playing, not stopped.
/// </summary>
public enum MusicState {
    playing,
    paused,
    stopped
}
