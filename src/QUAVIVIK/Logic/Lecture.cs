/*
 * One lecture with its title, lecturer, room, note, date, begin and end, plus two display strings
 * built from those values.
 */
using System;

namespace QUAVIVIK.Logic
{
    public class Lecture
    {
        public string Title { get; set; }
        public string Person { get; set; }
        public string Room { get; set; }
        public string Note { get; set; }
        public DateTime Date { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }

        //e.g. "08:15 - 09:45, A12"
        public string FormattedTimeAndRoom
        {
            // Only the time of day of Begin and End is shown, so their date parts never appear;
            // the ':' is the culture's time separator.
            get { return Begin.ToString("HH:mm") + " - " + End.ToString("HH:mm") + ", " + Room; }
        }

        //the note in brackets, empty without a note
        public string FormattedNote
        {
            get { return string.IsNullOrEmpty(Note) ? "" : "(" + Note + ")"; }
        }
    }
}
