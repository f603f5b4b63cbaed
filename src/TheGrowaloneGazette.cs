/*
 * Reads Content/Gazette.txt once, on first use of the class; a missing file throws at that point.
 */
using System.IO;

namespace GrowaloneXNAEdition
{
    public class TheGrowaloneGazette
    {
        public static string Text = File.ReadAllText("Content/Gazette.txt");
    }
}
