// The phone's part: starts the game page as the phone does and drives it with typed touches.
// Usage: dotnet run --project example -- PLAYERS, then commands on standard input:
//   tap X Y | flick DX DY | wait N | show | back
using System;
using System.Globalization;
using Chapayev;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

new App();
var frame = new PhoneApplicationFrame();
frame.Navigate(new Uri("/GamePage.xaml?players=" + (args.Length > 0 ? args[0] : "1"), UriKind.Relative));

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
    switch (words.Length > 0 ? words[0] : "")
    {
        case "tap":
            TouchPanel.AddGesture(new GestureSample(GestureType.Tap, new Vector2(Number(1), Number(2)), Vector2.Zero));
            break;
        case "flick":
            TouchPanel.AddGesture(new GestureSample(GestureType.Flick, Vector2.Zero, new Vector2(Number(1), Number(2))));
            break;
        case "wait":
            for (int i = 0; i < Number(1); i++)
            {
                GameTimer.RunFrame();
                SoundEffect.Played.ForEach(name => Console.WriteLine("play " + name));
                SoundEffect.Played.Clear();
            }
            break;
        case "show":
            foreach (var (item, position) in SpriteBatch.LastFrame)
                Console.WriteLine($"{item} at {MathF.Round(position.X)},{MathF.Round(position.Y)}");
            break;
        case "back":
            frame.GoBack();
            return;
    }
}
