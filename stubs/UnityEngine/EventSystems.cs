// Stand-in for Unity's UnityEngine.EventSystems namespace: the game only imports it (headless, for running the game's scripts here).
namespace UnityEngine.EventSystems { }
