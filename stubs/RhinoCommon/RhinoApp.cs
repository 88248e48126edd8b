// Stand-in for Rhino's RhinoApp and ApplicationSettings: the application is "Rhino 8"; the
// command line is the console; the UI thread is the caller's thread; the language identifier is
// a setting the host may change (1033, English, unless set).
using System;

namespace Rhino
{
    public static class RhinoApp
    {
        public static int ExeVersion => 8;
        public static int ExeServiceRelease => 0;
        public static Version Version => new Version(8, 0);

        public static void Write(string message) => Console.Write(message);
        public static void WriteLine() => Console.WriteLine();
        public static void WriteLine(string message) => Console.WriteLine(message);
        public static void WriteLine(string format, params object[] args) => Console.WriteLine(format, args);

        /// <summary>Runs the delegate at once: there is no separate UI thread.</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method?.DynamicInvoke(args);
    }

    // A class here rather than Rhino's namespace Rhino.ApplicationSettings: the callers reach it
    // as ApplicationSettings.AppearanceSettings with only "using Rhino;".
    public static class ApplicationSettings
    {
        public static class AppearanceSettings
        {
            /// <summary>Windows language id of Rhino's interface (1033 English, 2052 Simplified Chinese...).</summary>
            public static int LanguageIdentifier { get; set; } = 1033;
        }
    }
}
