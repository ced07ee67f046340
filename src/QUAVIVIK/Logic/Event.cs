/*
 * One event with its text fields and start; FormattedDate shows the start with a fixed pattern.
 */
using System;

namespace QUAVIVIK.Logic
{
    public class Event
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime Start_date { get; set; }

        //e.g. "05-03-2024 18:00", in the app's date format
        public string FormattedDate
        {
            // The ':' here is the current culture's time separator, not a literal colon.
            get { return Start_date.ToString("dd-MM-yyyy HH:mm"); }
        }
    }
}
