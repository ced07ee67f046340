/*
 * Builds the side-menu list: eight entries, each pairing a title from AppResources with a page
 * type. The constructor fills the list once and subscribes to MenuNotifiy messages, and each
 * message refills it. Each refill also sets the owning MainMenuMaster's Title. MenuItems is an
 * ObservableCollection, so observers get change notifications as it is cleared and refilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using QUAVIVIK.Resources;
using QUAVIVIK.Views.Menu;
using Xamarin.Forms;

namespace QUAVIVIK.Logic.MainMenu
{
    class MainMenuMasterViewModel : INotifyPropertyChanged
    {
        #region Properties & Members
        /// <summary>
        /// Owner page whose Title is rewritten on every Refresh, so it must be set before the first
        /// Refresh runs.
        /// </summary>
        private MainMenuMaster m_oRef;

        public ObservableCollection<MainMenuMenuItem> MenuItems { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public MainMenuMasterViewModel(MainMenuMaster oRef)
        {
            // Created before Refresh is called, because Refresh starts by clearing this
            // collection.
            MenuItems = new ObservableCollection<MainMenuMenuItem>();
            m_oRef = oRef;

            // Creates the normal page list
            Refresh();
            // Any message sent under MenuNotifiy.Key rebuilds the list, so titles are re-read from
            // AppResources at that moment.
            MessagingCenter.Subscribe<MenuNotifiy>(this, MenuNotifiy.Key,
            (sender) =>
            {
                Refresh();
            });
        }
        
        public void Refresh()
        {
            // The same collection instance is reused, so observers see a clear followed by eight
            // separate adds rather than a new collection.
            MenuItems.Clear();

            List<MainMenuMenuItem> menuItems = new List<MainMenuMenuItem>(new[]
            {
                new MainMenuMenuItem {Id = 0, Title = AppResources.nav_home, TargetType = typeof(Views.Pages.Home)},
                new MainMenuMenuItem
                    {Id = 1, Title = AppResources.nav_lectures, TargetType = typeof(Views.Pages.Lectures)},
                new MainMenuMenuItem
                    {Id = 2, Title = AppResources.nav_rooms, TargetType = typeof(Views.Pages.Rooms)},
                new MainMenuMenuItem
                    {Id = 3, Title = AppResources.nav_cafeteria, TargetType = typeof(Views.Pages.Cafeteria)},
                new MainMenuMenuItem
                    {Id = 4, Title = AppResources.nav_events, TargetType = typeof(Views.Pages.Events)},
                new MainMenuMenuItem {
                    Id = 5, 
                    Title = AppResources.nav_contactpersons,
                    TargetType = typeof(Views.Pages.ContactPersons)},
                new MainMenuMenuItem {Id = 6, Title = AppResources.nav_misc, TargetType = typeof(Views.Pages.Misc)},
                new MainMenuMenuItem
                    {Id = 7, Title = AppResources.nav_settings, TargetType = typeof(Views.Pages.Settings)}
            });
            // Read from resources on every refresh, like the entry titles.
            m_oRef.Title = AppResources.nav_Menu;

            foreach (var menuItem in menuItems)
                MenuItems.Add(menuItem);
        }
    }
}
