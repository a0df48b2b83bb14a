/// <summary>
/// Four swipe directions ordered right, left, up, down, values 0 to 3.
/// </summary>
public enum SwipeDirection { 
    right, 
    left, 
    up, 
    down
  }
