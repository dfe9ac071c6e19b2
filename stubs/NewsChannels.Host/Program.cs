// The console stand-in for the phone platform: starts the app, prints the page on screen once
// the app has settled, and takes taps, `back` and dialog answers as typed lines.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Internals;

namespace NewsChannels.Host
{
    public static class Program
    {
        private static readonly Screen screen = new Screen();

        public static void Main()
        {
            Platform.Start();
            while (true)
            {
                if (!Settle())
                {
                    return;
                }

                Console.Write(screen.Render(true));
                Console.Write("> ");
                var input = Console.ReadLine();
                if (input == null)
                {
                    return;
                }

                input = input.Trim();
                if (input == "back")
                {
                    // The back line only calls Screen.Back, which pops the NavigationPage on
                    // screen and leaves modal pages where they are, whereas the Android back
                    // button closes a modal page first and leaves the app when there is nothing
                    // left to pop.
                    Screen.Back();
                }
                else if (!screen.Tap(input))
                {
                    Console.WriteLine($"Nothing to tap as \"{input}\": type a number, an item's text or back.");
                }
            }
        }

        /// <summary>
        /// Waits, at most 20 seconds, until no request is in flight, nothing loads and the
        /// screen stays the same, answering the dialogs that come up; false at the end of input.
        /// </summary>
        private static bool Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            var steady = 0;
            while (clock.Elapsed < TimeSpan.FromSeconds(20) && steady < 3)
            {
                if (Platform.Dialogs.TryDequeue(out var dialog))
                {
                    if (!Answer(dialog))
                    {
                        return false;
                    }

                    steady = 0;
                    continue;
                }

                Thread.Sleep(100);
                var now = screen.Render(false);
                var busy = Platform.RequestsInFlight || now.Contains("(loading)") || now.Contains("(refreshing)");
                steady = now == last && !busy ? steady + 1 : 0;
                last = now;
            }

            return true;
        }

        private static bool Answer(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    var choice = Choose(alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel });
                    alert.SetResult(choice != null && choice == alert.Accept);
                    return choice != null;
                case ActionSheetArguments sheet:
                    var action = Choose(sheet.Title, null, sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).ToArray());
                    sheet.SetResult(action);
                    return action != null;
                case PromptArguments prompt:
                    Console.WriteLine($"-- {prompt.Title}: {prompt.Message}");
                    Console.Write("(type the text, or cancel) > ");
                    var answer = Console.ReadLine();
                    prompt.SetResult(answer == "cancel" ? null : answer);
                    return answer != null;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Asks until a choice's number or text is typed; null at the end of input.
        /// </summary>
        private static string Choose(string title, string message, string[] choices)
        {
            choices = choices.Where(c => c != null).ToArray();
            Console.WriteLine($"-- {title}" + (string.IsNullOrEmpty(message) ? "" : $": {message}"));
            for (var i = 0; i < choices.Length; i++)
            {
                Console.WriteLine($"[{i + 1}] {choices[i]}");
            }

            while (true)
            {
                Console.Write("(choose) > ");
                var input = Console.ReadLine()?.Trim();
                if (input == null)
                {
                    return null;
                }

                var chosen = int.TryParse(input, out var n) && n >= 1 && n <= choices.Length ? choices[n - 1] : choices.FirstOrDefault(c => c == input);
                if (chosen != null)
                {
                    return chosen;
                }
            }
        }
    }
}
