/// <summary>
/// Game outcome; win is 0, so an unset GameResult reads as win, not running.
/// </summary>
public enum GameResult { 
    win,
    loss, 
    tie, 
    aborted, 
    running
  }
