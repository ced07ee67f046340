/*
 * One booking of a room: what it is for, who booked it, and its start and end, plus display
 * strings.
 */
using System;

namespace QUAVIVIK.Logic
{
    public class RoomOccupation
    {
        public string Occupation { get; set; }
        public string BookedBy { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        public string FormattedBookedBy
        {
            // A missing booker becomes an empty string, so a bound label shows nothing.
            get { return BookedBy ?? ""; }
        }

        //e.g. "08:15 - 09:45"
        public string FormattedTime
        {
            get { return Start.ToString("HH:mm") + " - " + End.ToString("HH:mm"); }
        }
    }
}
