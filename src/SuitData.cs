/*
 * Loads suit definitions from a pipe-separated text file into a static dictionary keyed by an
 * integer index. Initialize reads Content/SuitData.txt. If the file cannot be read, is empty, or
 * lacks the [SUITDATA] header on its first line, a built-in three-line default is used instead.
 * Every other line is then parsed. Initialize has to run before suitDatas is read, since the
 * dictionary starts empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GrowaloneXNAEdition
{
    /// <summary>
    /// One parsed entry; in the file its fields come in the order
    /// index|SecondIdentifier|TriggererID|TextureName.
    /// </summary>
    public class SuitDataSubclass
    {
        public int TriggererID;
        public string TextureName;
        public string SecondIdentifier;
    }

    public class SuitData
    {
        /// <summary>
        /// Shared by all callers; calling Initialize again overwrites entries with matching indexes
        /// but never removes the others.
        /// </summary>
        public static Dictionary<int, SuitDataSubclass> suitDatas = new Dictionary<int, SuitDataSubclass>();

        public static void Initialize()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines("Content/SuitData.txt");
            }
            catch
            {
                lines = new string[] { };
            }

            // if the suit data is missing, re-create it with the original vanilla values.
            if (lines.Length < 1)
            {
                lines = new string[3] { "[SUITDATA]", "0|MainSet|164|minijario", "1|NoSet|162|minijario_noset" };
                Console.WriteLine("Could not find valid SuitData file, reverting to the defaults!");
            }
            else
            {
                if(lines[0] != "[SUITDATA]")
                {
                    lines = new string[3] { "[SUITDATA]", "0|MainSet|164|minijario", "1|NoSet|162|minijario_noset" };
                    Console.WriteLine("Invalid SuitData file, reverting to the default. Check the [SUITDATA] header.");
                }
            }

            foreach (string line in lines)
            {
                // Lines starting with [ or # are headers or comments; an empty line passes here
                // but splits into one field and is dropped below.
                if (!line.StartsWith("[") && !line.StartsWith("#"))
                {
                    string[] splitLine = line.Split('|');
                    if(splitLine.Length == 4)
                    {
                        int index = 0;
                        SuitDataSubclass subclass = new SuitDataSubclass
                        {
                            TextureName = splitLine[3],
                            SecondIdentifier = splitLine[1],
                        };
                        // A non-numeric trigger field leaves TriggererID at 0, since TryParse
                        // writes 0 on failure.
                        int.TryParse(splitLine[2], out subclass.TriggererID);

                        // A line whose index is not an integer is skipped; when two lines share an
                        // index, the later one wins.
                        if (int.TryParse(splitLine[0], out index))
                        {
                            suitDatas[index] = subclass;
                        }
                    }
                }
            }
        }
    }
}
