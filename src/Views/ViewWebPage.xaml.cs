/*
 * Code-behind for the web page view; the constructor only loads its compiled XAML.
 */
using NewsChannels.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NewsChannels.Views
	{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViewWebPage
		{
		public ViewWebPage()
			{
			InitializeComponent();
			}
		}
	}
