// Starts the game: builds the scene, then reads one command a line from standard input (see
// GameScene.Run) and prints the screen after each.
using System;

GameScene scene = GameScene.Build ();
scene.Launch ();
string line;
while ((line = Console.ReadLine ()) != null) {
	if (!scene.Run (line)) {
		return;
	}
}
scene.Quit ();
