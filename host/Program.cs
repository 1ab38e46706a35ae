// The host: it does the engine's part and no more. It runs the game's frames at about 30 a
// second, reads one key name (or a drag, "drag x y dx dy") a line from standard input, and
// prints the screen's text each time it changes.
using System;
using System.Collections.Generic;
using System.Threading;
using kairo.unity.ui;

static class Program{
	static readonly Dictionary<string, int> KEYS = new Dictionary<string, int>{
		{"a", Canvas.KEY_SELECT}, {"b", Canvas.KEY_SOFT1}, {"c", Canvas.KEY_SOFT2},
		{"up", Canvas.KEY_UP}, {"down", Canvas.KEY_DOWN}, {"left", Canvas.KEY_LEFT}, {"right", Canvas.KEY_RIGHT}
	};
	// A key is pressed once the screen has stayed the same this many frames, as a player would
	// wait to read it; after input ends the program stops once the screen is still that long.
	const int SETTLE = 30;
	const int IDLE = 90;

	static int Main(){
		Queue<string> input = new Queue<string>();
		bool ended = false;
		Thread reader = new Thread(() => {
			string line;
			while((line = Console.ReadLine()) != null){
				lock(input){ input.Enqueue(line.Trim()); }
			}
			lock(input){ ended = true; }
		});
		reader.IsBackground = true;
		reader.Start();

		main.Application app = new main.Application();
		string screen = null;
		int still = 0;
		while(app.IsRunning()){
			int keys = 0;
			if(still >= SETTLE){
				lock(input){
					if(input.Count > 0){
						string key = input.Dequeue();
						if(key == "q"){
							break;
						}
						string[] drag = key.Split(' ');
						if(drag.Length == 5 && drag[0] == "drag"){
							app.Touch(int.Parse(drag[1]), int.Parse(drag[2]), int.Parse(drag[3]), int.Parse(drag[4]));
							still = 0;
						}else if(KEYS.ContainsKey(key)){
							keys = KEYS[key];
							still = 0;
						}
					}else if(ended && still >= IDLE){
						break;
					}
				}
			}
			string text = app.Frame(keys);
			if(text != screen){
				screen = text;
				still = 0;
				Console.WriteLine("----");
				Console.WriteLine(text);
			}else{
				still ++;
			}
			Thread.Sleep(33);
		}
		return 0;
	}
}
