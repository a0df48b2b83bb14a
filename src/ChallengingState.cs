/// <summary>
/// States of one player's challenge handshake. idle is 0, so it is the default value of an
/// unassigned field.
/// </summary>
public enum ChallengingState{
			idle, //normal state
			invisible,//invisible, dont care
			waitingForChallengeWishAnswer, //waiting for the server to answer if our challenge-wish is goin to be fullfilled, or if we want to cancel it locally
			waitingForChallengeAnswer, //waiting for the second player to answer a challenge from us
			waitingForUserInput, //we got a challenge and are waiting for the user to start the game. This is only neccesarry on android and ios, because web can start the game without any user interaction
			waitingForChallenge //state of the player with the bigger elo-level while searching an enemy, after finish of the game it jumps automaticaly back to idle state and the player has to search again manualy
	}
