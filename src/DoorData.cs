/*
 * Holds a door's ID, destination and label as strings; Block's door constructor stores them in
 * StringData slots 2, 1 and 0.
 */
using System;

namespace GrowaloneXNAEdition
{
    public class DoorData
    {
        public String ID;
        public String destination;
        public String displayLabel;

        public DoorData(String ID, String Destination, String DisplayLabel)
        {
            this.ID = ID;
            this.destination = Destination;
            this.displayLabel = DisplayLabel;
        }
    }
}
