/// <summary>
/// Six uppercase states with values 0 to 5; WAITING is the default.
/// </summary>
public enum UsingState{
			WAITING,
			AIMING,
			PANNING,
			MOVING,
			TAILING,
			FOLLOWTRANSFORM
	}
