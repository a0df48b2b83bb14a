/// <summary>
/// An unset FaderState reads as hide, the first member.
/// </summary>
public enum FaderState{
			hide, //going to hide - playing the hide animation
			show, //normal graphic on the end of a hide-animation - waiting for a fired show-method
			visible, //going to show -  playing the show-animation
			invisible //state during one animation where the adjacent page can be switched safety
	}
