/// <summary>
/// Scene identifiers whose integer values follow declaration order, so InitScene is 0 and Intro,
/// the last, is 13.
/// </summary>
public enum SceneID {
    InitScene,
    TitleScene,
    LocalMultiplayerScene1,
    LocalMultiplayerScene3,
    LocalMultiplayerScene6,
    LocalSingleplayerScene1,
    LocalSingleplayerScene2,
    LocalSingleplayerScene3,
    LocalSingleplayerScene4,
    LocalSingleplayerScene5,
    LocalSingleplayerScene6,
    OnlineMultiplayerScene,
    Tutorial,
	Intro
  }
