using QUAVIVIK.Logic.MainMenu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuMaster : ContentPage
    {
        //the list of menu entries, MainMenu handles its selection
        public ListView ListView;

        //ctor
        public MainMenuMaster()
        {
            InitializeComponent();

            // The view model sets the localized title and fills the entries.
            BindingContext = new MainMenuMasterViewModel(this);
            ListView = MenuItemsListView;
        }
    }
}
