// Stand-in library for the Unity engine and the toolkits and plug-ins the game uses (see README.md).
