// STAND-IN for the Xbox 360 controller: these machines have no gamepad. Loaded into the game with
// DOTNET_STARTUP_HOOKS=<path to VirtualGamePad.dll>, it adds a virtual game controller to the SDL
// library that MonoGame uses, once the game has started SDL's game-controller subsystem, then
// applies commands read from standard input, one a line:
//   A 1 / A 0        press or release a button (names in Buttons, SDL's order 0..14)
//   LEFTX -32768     set an axis (names in Axes, -32768..32767; SDL's Y is down)
//   wait 500         wait that many milliseconds
// SDL samples the pad about once a frame, so a press or gap shorter than ~35 ms can be missed.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal class StartupHook
{
    const string Sdl = "SDL2";
    const uint SDL_INIT_GAMECONTROLLER = 0x2000;
    const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

    static readonly string[] Buttons = { "A", "B", "X", "Y", "BACK", "GUIDE", "START", "LEFTSTICK", "RIGHTSTICK",
        "LEFTSHOULDER", "RIGHTSHOULDER", "DPAD_UP", "DPAD_DOWN", "DPAD_LEFT", "DPAD_RIGHT" };
    static readonly string[] Axes = { "LEFTX", "LEFTY", "RIGHTX", "RIGHTY", "TRIGGERLEFT", "TRIGGERRIGHT" };

    static IntPtr joystick;
    static int deviceIndex = -1;

    [DllImport(Sdl)] static extern uint SDL_WasInit(uint flags);
    [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
    [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
    [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
    [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
    [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

    static StartupHook()
    {
        // The same search order as MonoGame: the copy shipped beside the app for this platform
        // first, else the system's. A second copy of SDL would hold a pad the game never reads.
        NativeLibrary.SetDllImportResolver(typeof(StartupHook).Assembly, (name, assembly, path) =>
        {
            if (name != Sdl)
                return IntPtr.Zero;
            string bundled = Path.Combine(AppContext.BaseDirectory, "runtimes", RuntimeInformation.RuntimeIdentifier, "native", "libSDL2-2.0.so.0");
            return NativeLibrary.Load(File.Exists(bundled) ? bundled : "libSDL2-2.0.so.0");
        });
    }

    public static void Initialize()
    {
        Thread thread = new Thread(() =>
        {
            // Attaching before the game starts the subsystem leaves the pad unseen for the run.
            while (SDL_WasInit(SDL_INIT_GAMECONTROLLER) == 0)
                Thread.Sleep(20);
            Attach();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "wait")
                    Thread.Sleep(int.Parse(words[1]));
                else if (words.Length > 0 && !Apply(line))
                    Console.Error.WriteLine("VirtualGamePad: cannot read '" + line + "'");
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>Adds the virtual controller to SDL and opens it. SDL must be started.</summary>
    internal static void Attach()
    {
        deviceIndex = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, Axes.Length, Buttons.Length, 0);
        joystick = SDL_JoystickOpen(deviceIndex);
    }

    /// <summary>Unplugs the virtual controller.</summary>
    internal static void Detach()
    {
        SDL_JoystickDetachVirtual(deviceIndex);
        joystick = IntPtr.Zero;
    }

    /// <summary>Applies one "NAME VALUE" command; false when it names no button or axis.</summary>
    internal static bool Apply(string command)
    {
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int value;
        if (words.Length != 2 || !int.TryParse(words[1], out value))
            return false;
        int button = Array.IndexOf(Buttons, words[0].ToUpperInvariant());
        if (button >= 0)
            return SDL_JoystickSetVirtualButton(joystick, button, (byte)(value != 0 ? 1 : 0)) == 0;
        int axis = Array.IndexOf(Axes, words[0].ToUpperInvariant());
        if (axis >= 0)
            return SDL_JoystickSetVirtualAxis(joystick, axis, (short)Math.Clamp(value, short.MinValue, short.MaxValue)) == 0;
        return false;
    }
}
