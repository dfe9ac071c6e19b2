/*
 * Code-behind for a master-detail page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMasterDetailPage : MasterDetailPage
    {
       public HomeMasterDetailPage()
        {
            // Builds the XAML-defined layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
