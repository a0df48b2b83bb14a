/// <summary>
/// Connection lifecycle with disconnected as 0, the value an unset field holds.
/// </summary>
public enum ConnectionState{
			disconnected,
			connecting,
			connected,
			disconnecting
	}
