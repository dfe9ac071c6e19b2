/*
 * Code-behind of a page whose layout and bindings live in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageFeedsPage : ContentPage
    {
        public ManageFeedsPage()
        {
            // Prism autowiring supplies the BindingContext.
            InitializeComponent();
        }
    }
}
