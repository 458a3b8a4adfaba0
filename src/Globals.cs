using System.Collections.Generic;
using SFML.Graphics;

namespace privalia
{
/// <summary>
/// Process-wide shared state and constants.
/// </summary>
public static class Globals
{
	public const string BASEDIR = "base"; //What folder has the default files.
    public const int TILESIZE = 16; //Standard tile size (not the actual world size).
	public static Color BUTTONCOLOR = new Color(200, 90, 0);
    public static Color BUTTONHOVERCOLOR = new Color(255, 150, 60);
    
    public static Universescape universescape;
	public static OptionsData optionsData;
	public static string language; //core language set

    //Loads each of these folders in the Content path.
    public static string[] contentFolders;

    public static float chimePitch = 1;
    public static float worldTimer;
    public static List<string> debugMessages;

    public static ScreenManager screenManager; //Global link to the current ScreenManager.

    /// <summary>
    /// Must run before anything writes to debugMessages.
    /// </summary>
    public static void Initialize()
    {
        debugMessages = new List<string>();
    }

    //Returns an attribute from the mission manifest.
    public static object Parm(Parm parmname)
    {
        return ManifestManager.GetValue(parmname);
    }
} // globals
} // privalia
