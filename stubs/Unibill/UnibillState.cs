// Stand-in for the Unibill billing plugin: the state reported by Unibiller.onBillerReady.

public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR
}
