/*
 * Holds one contact person's details as plain settable properties; the only derived value is
 * FormattedRoom, which puts the localized rooms label in front of Room.
 */
using System.Collections.Generic;
using QUAVIVIK.Resources;

namespace QUAVIVIK.Logic
{
    public class ContactPerson
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Faculty { get; set; }
        public string Telephone { get; set; }
        public string Building { get; set; }
        public string Room { get; set; }
        //address of the person's picture, may be empty
        public string PlacedHoldedImage { get; set; }
        /// <summary>
        /// Starts as an empty list, so a person built without this value still has a list to go
        /// through.
        /// </summary>
        public List<string> AdditionalResponsibilites { get; set; } = new List<string>();

        //e.g. "Rooms: A12"
        public string FormattedRoom
        {
            get { return AppResources.nav_rooms + ": " + Room; }
        }
    }
}
